/*
 * Sends the tutorial remote calls: fetching progress, updating one progress entry, marking a
 * tutorial finished and registering a tutorial user. Each method creates a message, lets the
 * matching call object prepare it with any argument, and queues it. Results come back through the
 * public call objects' OnComplete and OnError events rather than as return values; TutorialManager
 * attaches its handlers to them.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class TutorialService : BaseService
	{
		/// <summary>
		/// These fields are public so callers can attach result handlers before a request is
		/// queued.
		/// </summary>
		public UpJsonCall<List<TutorialProgress>> getTutorialProgress;
		public UpJsonCall<NullResult> updateTutorialProgressEntry;
		public UpJsonCall<NullResult> tutorialFinished;
        public UpJsonCall<string> registerTutorialUser;

		public TutorialService(IRemoteServices remoting) : base(remoting, "User")
		{
			getTutorialProgress = new UpJsonCall<List<TutorialProgress>>(this, "getTutorialProgress");
            updateTutorialProgressEntry = new UpJsonCall<NullResult>(this, "updateTutorialProgressEntry");
            tutorialFinished = new UpJsonCall<NullResult>(this, "tutorialFinished");
            registerTutorialUser = new UpJsonCall<string>(this, "registerTutorialUser");
		}
        
        public void GetTutorialProgress()
		{
			var message = RemoteServices.CreateMessage();
            getTutorialProgress.PrepareMessage(message);
            RemoteServices.QueueMessage(getTutorialProgress, message);
		}

		public void UpdateTutorialProgressEntry(ProgressEntry entry)
		{
			var message = RemoteServices.CreateMessage();
            // The entry is the only payload, so each step update is a separate queued message.
            updateTutorialProgressEntry.PrepareMessage(message, entry);
            RemoteServices.QueueMessage(updateTutorialProgressEntry, message);
		}

		public void SetTutorialFinished(string tutorialType)
		{
			var message = RemoteServices.CreateMessage();
            // The type string is sent exactly as given; TutorialManager passes lowercased enum
            // names or the types from the progress response.
            tutorialFinished.PrepareMessage(message, tutorialType);
            RemoteServices.QueueMessage(tutorialFinished, message);
		}

        public void RegisterTutorialUser()
        {
            var message = RemoteServices.CreateMessage();
            this.registerTutorialUser.PrepareMessage(message);
            RemoteServices.QueueMessage(registerTutorialUser, message);
        }
	}
}
