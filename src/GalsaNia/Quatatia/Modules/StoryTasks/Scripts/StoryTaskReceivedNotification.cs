/*
 * Shows the popup for a newly received story task, handing the task from the notification data to
 * the embedded view and setting a fixed localized headline.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Modules.Notifications.Scripts;
    using GalsaNia.Quatatia.Services;

    public class StoryTaskReceivedNotification : BackendNotification<StoryTaskNotificationData>
	{
		public StoryTaskViewModel StoryTaskInfo;
		public UIScrollView ScrollView;
		public UILabel Headline;

		protected override void ProcessData(StoryTaskNotificationData data)
		{
			base.ProcessData (data);
			if(this.ScrollView != null)
			{
				this.ScrollView.ResetPosition ();
				// Scrolling is set to vertical after the position reset, whatever movement the
				// scroll view was configured with.
				this.ScrollView.movement = UIScrollView.Movement.Vertical;
			}
			else
				Logger.Log ("[Task] Please add a scrollview to the StoryTaskReceivedNotification", LogLevel.WARN);
			
			this.StoryTaskInfo.StoryTask = data.StoryTask;
			this.Headline.text = Loca.Get ("popup_new_story_task_title");
		}
	}
}
