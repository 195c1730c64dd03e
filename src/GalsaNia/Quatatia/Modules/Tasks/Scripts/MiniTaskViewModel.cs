/*
 * Binds one mini task slot: assigning Task refreshes the slot, hiding it when null or otherwise
 * showing the task label, small icon and task-specific tutorial button ids. The info panel can be
 * shown only while a task is set, and tutorial messages open it by matching the task's TaskString.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
	public class MiniTaskViewModel : UnityEngine.MonoBehaviour, IViewModel
	{
		/// <summary>
		/// The icon. 
		/// </summary>
		public UISprite Icon;
		
		public UnityEngine.GameObject TaskInfo;
		
		public UILabel TaskLabel;
		
		public GalsaNia.Quatatia.Modules.Tutorial.Scripts.TutorialButton TutButton;

		public GalsaNia.Quatatia.Modules.Tutorial.Scripts.TutorialButton TutButtonDesc;
		
		private IUserMiniTask _task;
		
		public IUserMiniTask Task
		{
			get{return _task;}
			set
			{
				_task = value;
				Refresh();
			}
		}
		
		public bool TaskInfoVisible
		{
			get
			{
				return TaskInfo.activeSelf;
			}
			set
			{
				if(_task != null)
				{
					TaskInfo.SetActive(value);
					RefreshLabel();
				}
				else
				{
					TaskInfo.SetActive(false);	
				}
			}
		}
		
		public void RefreshLabel()
		{
			if(_task != null)
			{
				// The label is the template's task text followed by the progress text, e.g. ending
				// in "3/5".
				TaskLabel.text = TaskUtils.GetTaskText(this.Task.TaskTemplate.Name, this.Task.Task) + " " + this.Task.Task.ProgressText;
			}
		}
		
		public void SetActiveByCategory(string taskString)
		{
			if(this.Task != null)
			{
				TaskInfo.SetActive(taskString == this.Task.Task.TaskString);
			}
		}
		
		private void Refresh()
		{
			if(this.gameObject == null)
				return;
				
			if(_task == null)
			{
				gameObject.SetActive(false);
				
				if(TutButton != null)
				{
					// Empty slots fall back to generic tutorial ids; filled slots get ids suffixed
					// with the template name, e.g. MiniTask_ plus the name.
					TutButton.Id = "MiniTask";
				}
				
				if(TutButtonDesc != null)
				{
					TutButtonDesc.Id = "MiniTaskDesc";
				}
				
				return;
			}
			
			RefreshLabel();
			gameObject. SetActive(true);

			if(Icon != null)
			{
				Icon.spriteName = _task.TaskTemplate.GetSmallSpriteName();
			}

			if(TutButton != null)
			{
				TutButton.Id = "MiniTask_" + this.Task.TaskTemplate.Name;
			}
			
			if(TutButtonDesc != null)
			{
				TutButtonDesc.Id = "MiniTaskDesc_" + this.Task.TaskTemplate.Name;
			}
		}
	}
}
