/*
 * One row in a list of story tasks: it shows the title, the level, the completion date and a
 * new-marker for a task, and hides itself when no task is set. Clicks are forwarded to the advisor
 * window given through SetData. Setting StoryTask or Read triggers a refresh, and the new-marker
 * is also resynced every frame.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using GalsaNia.Quatatia.Modules.Tutorial;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;

    class StoryTaskSelectionViewModel : ViewModelBehavior
	{
		public UISprite NewIcon;
		public UISprite StoryTaskFullfilledIcon;
		public UILabel StoryTaskInfo;
		public UILabel StoryTaskTitle;
		/// <summary>
		/// Hides the inherited Toggle member, so that Selected drives this toggle directly.
		/// </summary>
		public new UIToggle Toggle;

		private StoryTaskInfo _storyTask;
		private AdvisorWindow advisorWndow;
			
		public bool Read
		{
			get
			{
				return this.StoryTask.Read;
			}
			set
			{
				this.StoryTask.Read = value;
				this.RefreshRead ();
			}
		}

		public bool Selected
		{
			set
			{
				this.Toggle.value = value;
			}
		}

		public StoryTaskInfo StoryTask
		{
			get
			{
				return this._storyTask;
			}
			set
			{
				this._storyTask = value;

				this.Refresh ();
			}
		}

		public void SetData(StoryTaskInfo task, AdvisorWindow window)
		{
			this.advisorWndow = window;
			this.StoryTask = task;
		}

		public override void OnAwake()
		{
			base.OnAwake ();

			Refresh ();
		}

		void Refresh()
		{
			if(StoryTask == null)
			{
				if(StoryTaskTitle != null)
					StoryTaskTitle.text = string.Empty;

				gameObject.SetActive (false);
				return;
			}

			gameObject.SetActive (true);

			StoryTaskTitle.text = Loca.Get ("story_task_" + StoryTask.Task.Name + "_title");

			if(StoryTask.IsFullfilled())
			{
				// The done date is the latest CompleteDate among the sub-tasks, starting from
				// DateTime's default value; for example, sub-tasks finished on day 3 and on day 10
				// of a month show day 10.
				System.DateTime doneData = new System.DateTime ();
				
				foreach(var subTask in StoryTask.SubTasks)
				{ 	
					if(subTask.CompleteDate > doneData)
					{
						doneData = subTask.CompleteDate;
					}
				}

				this.StoryTaskInfo.text = Loca.Get ("story_task_view_model_level", "level", "" + StoryTask.Task.Level) + " - " + Loca.Get ("story_task_view_model_task_done_at", "date", string.Format("{0:dd.MM.yyyy}", doneData));
				StoryTaskFullfilledIcon.gameObject.SetActive (true);
			}else
			{
				this.StoryTaskInfo.text = Loca.Get ("story_task_view_model_level", "level", "" + StoryTask.Task.Level);
				StoryTaskFullfilledIcon.gameObject.SetActive (false);

			}

			RefreshRead ();
		}

		private void RefreshRead()
		{
			// The icon is only switched when its state differs, so the per-frame call from Update
			// changes nothing once it is in sync.
			if(StoryTask.Read && NewIcon.gameObject.activeSelf)
			{
				NewIcon.gameObject.SetActive (false);
			}else if (!StoryTask.Read && !NewIcon.gameObject.activeSelf)
			{
				NewIcon.gameObject.SetActive (true);
			}
		}

		void Update()
		{
			// Polling picks up changes to the sub-tasks' Read flags that were made without going
			// through this row's Read setter.
			RefreshRead ();
		}
        public void Select()
        {
            this.advisorWndow.SelectTask(this.StoryTask);
        }
	}
}
