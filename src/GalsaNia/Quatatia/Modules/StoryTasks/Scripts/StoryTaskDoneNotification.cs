/*
 * Shows the popup for a finished story task. The notification data fills the embedded task view
 * and a localized title. The view is refreshed whenever the popup repositions. A check mark is
 * switched on and animated once the popup is shown, and hidden again on close.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Modules.Notifications.Scripts;
    using GalsaNia.Quatatia.Services;

    public class StoryTaskDoneNotification : BackendNotification<StoryTaskNotificationData>
	{
		public StoryTaskViewModel StoryTaskInfo;
		public UIScrollView ScrollView;
		public UIPlayAnimation CheckAnimation;
		public UnityEngine.GameObject Check;
		public UILabel TaskTitle;

		protected override void ProcessData(StoryTaskNotificationData data)
		{
			base.ProcessData (data);
			if (this.ScrollView != null)
				this.ScrollView.ResetPosition ();
			else
				Logger.Log ("[Task] Please add a scrollview to the StoryTaskDoneNotification", LogLevel.WARN);

			this.StoryTaskInfo.StoryTask = data.StoryTask;
			// The inner lookup resolves the task's own title text, which is then passed as the
			// "task" parameter of the popup title.
			this.TaskTitle.text = Loca.Get ("story_task_done_popup_task_title", "task", Loca.Get ("story_task_" + data.StoryTask.Task.Name + "_title"));
		}

		protected override void Reposition()
		{
			base.Reposition ();

			this.StoryTaskInfo.Refresh ();
		}

		protected override void OnShown()
		{
			base.OnShown ();

			this.Check.SetActive (true);
			this.CheckAnimation.Play (true, false);
		}

		protected override void OnClosed()
		{
			base.OnClosed ();

			this.Check.SetActive (false);
		}
	}
}
