/*
 * Runs the tutorial lifecycle for the user. After initialization, the first park-loaded message
 * requests saved progress. The response either marks every listed tutorial finished, for users at
 * or above the level limit, or builds the tutorials through the factory, subscribes to them and
 * activates them. Step progress and fulfilment are flattened by the factory into progress entries
 * sent to the service. A finished tutorial is reported, its fulfilled actions run through
 * registered executers, and TutorialFinishedMessage is published. DeInitializeSelf unhooks
 * everything and clears the initialized flag so a later park load fetches progress again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using System.Collections;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class TutorialManager : InitializableService, ITutorialManager
	{
        /// <summary>
        /// Users at or above this level get no tutorials; their listed tutorials are marked
        /// finished on the server instead.
        /// </summary>
        const int MAX_TUTORIAL_LEVEL = 10;
		TutorialFactory _factory;
        TutorialService _service;
        IUserLevelProvider _levelProvider;
        IEnumerable<ITutorial> _tutorials;
        /// <summary>
        /// One executer per action type. RegisterActionExecuter uses Dictionary.Add, so registering
        /// a second executer for the same type throws.
        /// </summary>
        Dictionary<FulfilledActionType, ITutorialActionExecuter> _actionExecuters;
        IUserManager _userManager;

        public TutorialManager(IMessageBus bus, TutorialFactory factory, TutorialService service, IUserLevelProvider levelProvider, IUserManager userManager) : base(bus)
		{
			_factory = factory;
            _service = service;
            _levelProvider = levelProvider;
            _userManager = userManager;
            _actionExecuters = new Dictionary<FulfilledActionType, ITutorialActionExecuter>();
		}

		public bool TutorialsInitialized { get; private set; }
        /// <summary>
        /// True only after progress has loaded and at least one built tutorial is still
        /// unfulfilled.
        /// </summary>
        public bool InTutorial { get {return _tutorials != null && _tutorials.Count() > 0 && _tutorials.Any(each => !each.Fulfilled);} }

        public override InitPriority Priority { get { return InitPriority.Highest; } }

		/// <summary>
		/// Detaches the progress callbacks and deinitializes the tutorials. Resetting
		/// TutorialsInitialized lets the next park-loaded message request progress again.
		/// </summary>
		override protected void DeInitializeSelf ()
		{
            _service.getTutorialProgress.OnComplete -= getTutorialProgress_OnComplete;
            _service.getTutorialProgress.OnError -= getTutorialProgress_OnError;
            if (_tutorials != null)
            {
                foreach (var tutorial in _tutorials)
                {
                    tutorial.DeInitialize();
                }
                _tutorials = null;
            }
            TutorialsInitialized = false;
		}
        
        override protected void InitializeSelf()
		{
            _service.getTutorialProgress.OnComplete += getTutorialProgress_OnComplete;
            _service.getTutorialProgress.OnError += getTutorialProgress_OnError;

            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkLoaded));

            IsInitializedSelf = true;
		}

        public void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            _actionExecuters.Add(action, executer);
        }

        /// <summary>
        /// Removes the entry only when the same executer instance is registered, so an old executer
        /// cannot remove one registered after it.
        /// </summary>
        public void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            if (_actionExecuters.ContainsKey(action) && _actionExecuters[action] == executer)
            {
                _actionExecuters.Remove(action);
            }
        }

        public void UpdateServerProgressEntry(ProgressEntry entry)
        {
            _service.UpdateTutorialProgressEntry(entry);
        }

        /// <summary>
        /// _tutorials is null until progress has loaded, and FirstOrDefault throws on a null
        /// source. Call this only after TutorialsInitialized is true.
        /// </summary>
        public ITutorial GetTutorial(TutorialType TutorialType)
        {
            return _tutorials.FirstOrDefault(each => each.Type == TutorialType);
        }

        /// <summary>
        /// Attaches the registration callbacks and queues the registration. A completed
        /// registration returning a username leads to ValidateLogin with that name.
        /// </summary>
        public void ReregisterTutorialUserAndLogin()
        {
            _service.registerTutorialUser.OnComplete += registerTutorialUser_OnComplete;
            _service.registerTutorialUser.OnError += registerTutorialUser_OnError;
            _service.RegisterTutorialUser();
        }

        void getTutorialProgress_OnError (GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Tutorial]getTutorialProgress failed: " + error.message, LogLevel.error);
        }

        void registerTutorialUser_OnError(WebError error)
        {
            Logger.Log("[Tutorial]Error trying to register dummy tutorial user: " + error.message, LogLevel.error);
        }

        void registerTutorialUser_OnComplete(string username)
        {
            if (username != null)
            {
                _userManager.ValidateLogin(username, "tutorial");
            }
            else
            {
                Logger.Log("[Tutorial]Could not register new dummy tutorial user", LogLevel.error);
            }
        }

        /// <summary>
        /// Responses that arrive after initialization are ignored, so repeated requests cannot
        /// create tutorials twice. Example: at level 12 with three entries, three finished calls
        /// are queued, no tutorial is built and InTutorial stays false. At level 5, each entry goes
        /// to the factory, and fulfilled or unknown entries come back null and are skipped.
        /// </summary>
        void getTutorialProgress_OnComplete (List<TutorialProgress> response)
        {
            if (TutorialsInitialized) return;
            var tutorials = new List<ITutorial>();
            if (_levelProvider.Level.Level >= MAX_TUTORIAL_LEVEL && response.Count > 0)
            {
                foreach (var entry in response)
                {
                    _service.SetTutorialFinished(entry.Type);
                }
            }
            else
            {
                foreach (var entry in response)
                {
                    var tutorial = _factory.CreateTutorial(entry, this);
                    if (tutorial != null)
                    {
                        tutorial.OnFinish += OnTutorialFinish;
                        tutorial.OnStepFulfilled += OnStepFulfilled;
                        tutorial.OnStepProgressed += OnStepProgressed;
                        tutorials.Add(tutorial);
                    }
                }
            }

            // Assigned even when empty, so InTutorial and ActivateTutorials have a list to work
            // with.
            _tutorials = tutorials;

            // Tutorials are activated before the flag is set and the message is published.
            ActivateTutorials();
            TutorialsInitialized = true;

            _bus.Publish(new TutorialsInitializedMessage(this));
        }

        void CheckTutorialFinished()
        {
        }

        void ActivateTutorials()
        {
            foreach (var tutorial in _tutorials)
            {
                tutorial.Activate();
            }
        }

        /// <summary>
        /// A null action list is allowed and does nothing.
        /// </summary>
        void ExecuteFulfilledActions(IEnumerable<TutorialFulfilledAction> actions)
        {
            if (actions == null) return;

            foreach (var action in actions)
            {
                ExecuteFulfilledAction(action);
            }
        }

        void ExecuteFulfilledAction(TutorialFulfilledAction action)
        {
            // An action with no registered executer is logged and skipped; nothing retries it
            // later.
            if (_actionExecuters.ContainsKey(action.Type))
            {
                _actionExecuters [action.Type].ExecuteAction(action);
            }
            else
            {
                Logger.Log("[Tutorial]No action executer found for action '" + action.Type + "'", LogLevel.warn);
            }
        }

        /// <summary>
        /// Each park message that arrives before initialization queues another request. The guard
        /// in getTutorialProgress_OnComplete drops any responses that come after the first.
        /// </summary>
        void OnParkLoaded(ParkMessage msg)
        {
            if (!TutorialsInitialized)
            {
                _service.GetTutorialProgress();
            }
        }

        void OnStepProgressed (object sender, TutorialEventArgs args)
        {
            UpdateStepOnServer(args.Tutorial, args.Step);
        }

        /// <summary>
        /// Sends one progress entry per leaf step, so a composite step updates every child's entry.
        /// </summary>
        void UpdateStepOnServer(ITutorial tutorial, TutorialStep tutorialStep)
        {
            var progresses = _factory.CreateProgressEntries(tutorial.Type, tutorialStep);
            foreach (var progress in progresses)
            {
                UpdateServerProgressEntry(progress);
            }
        }

        void OnStepFulfilled (object sender, TutorialEventArgs args)
        {
            UpdateStepOnServer(args.Tutorial, args.Step);
        }

        void OnTutorialFinish(object sender, TutorialEventArgs args)
        {
            // Reports the lowercased type name, the same form used in progress entries, before
            // running actions and publishing the message.
            _service.SetTutorialFinished(args.Tutorial.Type.ToString().ToLower());
            ExecuteFulfilledActions(args.Tutorial.FulfilledActions);
            _bus.Publish(new TutorialFinishedMessage(this, args.Tutorial));
        }
    }
}
