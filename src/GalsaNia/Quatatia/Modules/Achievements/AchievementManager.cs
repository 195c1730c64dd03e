/*
 * Loads the achievement templates, then the user's achievements, and joins the two. It then
 * watches each unfinished achievement's task and has the server evaluate it once the task is
 * fulfilled. InitializeSelf subscribes to the three web calls and requests the templates. When the
 * templates arrive, the user achievements are requested. When those arrive, the joined list is
 * built and the service is marked initialized. A fulfilled task leads to an evaluate request. Its
 * reply either grants XP, balance and a popup, or pushes the server's real progress back into the
 * task. Rewards are only applied in the completion handlers, never on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Achievements
{
	/// <summary>
	/// Service kept alive between InitializeSelf and DeInitializeSelf; it owns the task event
	/// subscriptions it makes on user achievements.
	/// </summary>
	public class AchievementManager:InitializableService, IAchievementManager
	{
        private AchievementService _service;

        /// <summary>
        /// A lazy Cast over the received list; each enumeration re-casts it, which always succeeds
        /// because VOAchievement implements IAchievement.
        /// </summary>
        private IEnumerable<IAchievement> _achievementTemplates;

        /// <summary>
        /// Stays null until the first getUserAchievements reply, so GetUserAchievements returns
        /// null before that.
        /// </summary>
        private IEnumerable<IUserAchievement> _userAchievements;
        private ITaskFactory _taskFactory;
        private IUserLevelProvider _levelProvider;
        private IBalanceProvider _balance;



        [UsedImplicitly]
        public AchievementManager(IMessageBus bus, AchievementService service, 
            ITaskFactory taskFactory, IUserLevelProvider levelProvider,
            IBalanceProvider balance) : base(bus)
        {
           _service = service;
            _taskFactory = taskFactory;
            _levelProvider = levelProvider;
            _balance = balance;

        }

        public override InitPriority Priority
        {
            get { return InitPriority.SecondHighest;}
        }

        /// <summary>
        /// Handlers are attached before the request is queued so the reply cannot arrive unhandled;
        /// only templates are requested here because user achievements need them to resolve their
        /// Template.
        /// </summary>
        protected override void InitializeSelf()
        {
            _service.getAchievements.OnComplete += getAchievements_OnComplete;
            _service.getAchievements.OnError += getAchievements_OnError;

            _service.getUserAchievements.OnComplete += getUserAchievements_OnComplete;
            _service.getUserAchievements.OnError += getUserAchievements_OnError;

            _service.evaluateUserAchievement.OnComplete += evaluateUserAchievement_OnComplete;
            _service.evaluateUserAchievement.OnError += evaluateUserAchievement_OnError;

            _service.GetAchievements();
        }

        /// <summary>
        /// Detaches the web-call handlers and the task handlers; removing a handler that was never
        /// added, as on tasks built by CreateFinishedTask, is a no-op.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _service.getAchievements.OnComplete -= getAchievements_OnComplete;
            _service.getAchievements.OnError -= getAchievements_OnError;

            _service.getUserAchievements.OnComplete -= getUserAchievements_OnComplete;
            _service.getUserAchievements.OnError -= getUserAchievements_OnError;

            _service.evaluateUserAchievement.OnComplete -= evaluateUserAchievement_OnComplete;
            _service.evaluateUserAchievement.OnError -= evaluateUserAchievement_OnError;

            if (_userAchievements != null)
            {
                // The cast holds because every element was built as VOUserAchievement in
                // getUserAchievements_OnComplete.
                foreach (VOUserAchievement achievement in _userAchievements)
                {
                    achievement.Task.OnTaskProgress -= OnAchievementTaskProgress;
                    achievement.Task.OnTaskFullfilled -= OnAchievementTaskFullfilled;
                }
            }
        }

        public IEnumerable<IUserAchievement> GetUserAchievements()
        {
            return _userAchievements;
        }

        #region privates
        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no template has the id, so
        /// templates must be loaded before user achievements are resolved.
        /// </summary>
        private IAchievement GetAchievement(int id)
        {
            return _achievementTemplates.First(a => a.Id == id);
        }

        /// <summary>
        /// First throws InvalidOperationException if the id is not in the loaded user achievements.
        /// </summary>
        private IUserAchievement GetUserAchievement(int id)
        {
            return _userAchievements.First(a => a.Id == id);
        }

        /// <summary>
        /// Setting Finished makes IsFinished true; balance is only updated when the reply carried
        /// rewards.
        /// </summary>
        private void GrantAchievementReward(IUserAchievement userAchievement, VOAchievementRewards rewards)
        {
            userAchievement.Finished = DateTime.Now;

            if(rewards!=null)
                _balance.UpdateBalance(new BalanceChange(rewards.BalanceGain, rewards.BalancePremiumGain));
        }
        #endregion

        #region web call handler
        private void getUserAchievements_OnError(WebError error)
        {
            Logger.Log("[Achievements]Error trying to receive the user achievements: " + error.message, LogLevel.SMLogError);
        }

        /// <summary>
        /// Each entry takes one of three paths. If it was not finished before and is now done
        /// without error, the reward is granted locally and no live task is made. If it is still
        /// open, which includes done-with-error, it gets a live task seeded with the server
        /// progress and subscribed to its events. If it was already finished, it gets nothing here.
        /// Example: WasFinished=false, AchievementDone=true, Error=true takes the live-task path.
        /// </summary>
        void getUserAchievements_OnComplete(GetUserAchievementsResponse response)
        {
            List<IUserAchievement> achievements = new List<IUserAchievement>();
            foreach (UserAchievementData data in response)
            {
                VOUserAchievement ach = data.UserAchievement;
                ach.Template = GetAchievement(ach.AchievementTemplateId);

                achievements.Add(ach);

                if (!data.WasFinished && data.AchievementDone && !data.Error)
                {
                    GrantAchievementReward(ach, data.Rewards);
                    ach.Finished = DateTime.Now;
                }
                else if(!data.WasFinished)
                {
                    // The task is built from the template's Task string, carrying data.Progress as
                    // the starting progress.
                    ITask task = _taskFactory.CreateTask(ach.Template.Task, 0f, data.Progress);
                    task.OnTaskProgress += OnAchievementTaskProgress;
                    task.OnTaskFullfilled += OnAchievementTaskFullfilled;
                    ach.Task = task;
                }
                // Achievements finished now or earlier get a completed task, so every entry ends
                // with a non-null Task that the window and view model can read.
                if (ach.Task == null)
                    ach.Task = _taskFactory.CreateFinishedTask(ach.Template.Task);
            }

            // Replaces the whole list; callers that already fetched the old enumerable keep the
            // old objects.
            _userAchievements = achievements;


            // Initialization completes only after both the template and the user-achievement
            // replies have arrived.
            if (!base.IsInitialized)
            {
                IsInitializedSelf = true;
            }
        }

        /// <summary>
        /// Finds the achievement owning the fulfilled task and asks the server to confirm; the
        /// outcome is handled in evaluateUserAchievement_OnComplete.
        /// </summary>
        void OnAchievementTaskFullfilled(object sender, TaskEventArgs args)
        {
            IUserAchievement achievement = _userAchievements.First(a => a.Task == args.Task);
            if (achievement != null)
            {
                _service.EvaluateUserAchievement(achievement.Id);
            }
        }

        void OnAchievementTaskProgress(object sender, TaskEventArgs args)
        {
        }

        private void getAchievements_OnError(WebError error)
        {
            Logger.Log("[Achievements]Error trying to receive the achievements: " + error.message, LogLevel.SMLogError);
        }

        /// <summary>
        /// User achievements are only requested while not yet initialized, so a later template
        /// reply alone does not reload them.
        /// </summary>
        private void getAchievements_OnComplete(List<VOAchievement> response)
        {
            _achievementTemplates = response.Cast<IAchievement>();
            if (!base.IsInitialized)
            {
                _service.GetUserAchievements();
            }
        }

        private void evaluateUserAchievement_OnError(WebError error)
        {
             Logger.Log("[Achievements]Error trying to evaluate achievement: " + error.message, LogLevel.SMLogError);
        }

        /// <summary>
        /// Done without error grants XP, balance, the finished stamp and task completion, then
        /// shows a popup. Done with error only logs. Not done corrects the local task with the
        /// server's progress.
        /// </summary>
        private void evaluateUserAchievement_OnComplete(EvaluateUserAchievementResponse response)
        {
            IUserAchievement achievement = GetUserAchievement(response.UserAchievementId);
            if (achievement != null)
            {
                if (response.AchievementDone)
                {
                    if (response.Error)
                    {
                        Logger.Log("[Achievements]Error trying to evaluate achievement...", LogLevel.SMLogError);
                    }
                    else
                    {
                         // XP is reported to the level provider before the balance reward so both
                         // are applied before the popup is published.
                         _levelProvider.GrantedXp(response.GrantedXp);
                        GrantAchievementReward(achievement, response.Rewards);
                        achievement.Finished = DateTime.Now;
                        achievement.Task.Done();

                        //show notification
                        _bus.Publish(new ShowPopupMessage(this,
                            new NotificationConfig(typeof(StandardNotification),
                                new NotificationButton[]
                                {new NotificationButton(Loca.Get("alert_button_ok"), null)},
                                new StandardNotificationData
                                {
                                    Title = Loca.Get("popup_achievement_granted_title"),
                                    SubTitle =
                                        Loca.Get("achievement_" + achievement.Template.Name + "_name",
                                            new[] {"quality", Loca.Get("achievement_quality_" + (int) achievement.Template.Quality)}),
                                    Content = Loca.Get(achievement.Template.TaskName, new[] {"amount", "" + achievement.Task.Target}),
                                    AdditionalData = new List<PopupDisplayData>
                                    {
                                        new PopupDisplayData
                                        {
                                            // The popup shows the granted XP and the balance gain
                                            // as formatted numbers; the description texts get
                                            // empty placeholders.
                                            Value = response.GrantedXp.XpGranted.FormatNumber() + "",
                                            ValueType = PopupDisplayData.ValueTypes.Xp,
                                            Description = Loca.Get("popup_achievement_granted_xp", new[] {"xp", ""})
                                        },
                                        new PopupDisplayData
                                        {
                                            Value = response.Rewards.BalanceGain.FormatNumber() + "",
                                            ValueType = PopupDisplayData.ValueTypes.Money,
                                            Description = Loca.Get("popup_achievement_granted_money", new[] {"money", ""})
                                        }
                                    },

                                    Icon = AchievementTrophyIcons.Get(achievement.Template.Quality),
                                    IconOverlay = "popup_achievement_blend",
                                    FixedImageHeight = 227,
                                    FixedImageAspect = 0.886f
                                }
                                )));

                    }
                }
                else
                {
                    // Aligns local progress with the server's count when the server does not
                    // consider the task done.
                    achievement.Task.UpdateProgress(response.RealProgress);
                }
                
            }
        }


        #endregion
	}
}
