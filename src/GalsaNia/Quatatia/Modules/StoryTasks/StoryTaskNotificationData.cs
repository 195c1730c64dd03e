/*
 * Carries a story task into its popup and answers false to ShowWhenWindowOpen.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks{
    using GalsaNia.Quatatia.Modules.Notifications;

    public class StoryTaskNotificationData:BackendNotificationData{

		public StoryTaskInfo StoryTask
		{
			get;
			set;
		}

		public override bool ShowWhenWindowOpen{
			get {
				return false;
			}
		}

	}
}
