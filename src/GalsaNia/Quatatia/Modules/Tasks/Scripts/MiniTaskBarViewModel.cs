/*
 * Drives a bar of up to five mini task slots from message bus events. OnAwake creates five slot
 * view models from the prefab under the grid and subscribes to task lists arriving, task updates,
 * task completion and tutorial messages. RefreshTasks fills the slots in order from the task
 * manager's user tasks, hides the rest, and then replays tutorial messages that arrived before the
 * first refresh. Clicking a slot toggles its info panel and closes the others, and clicking its
 * description runs the task's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Tasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
	public class MiniTaskBarViewModel : ViewModelBehavior
	{
		private const int MAX_TASK_AMOUNT = 5;
		public UnityEngine.GameObject Prefab;
		public UIGrid Table;
		
		private IMiniTaskManager _taskManager;
		private MiniTaskViewModel[] _tasks;
		private List<MiniTaskTutorialMessage> messageQueue;
		
		public override void OnAwake()
		{
			// The queue must exist before the tutorial subscription below, since OnTutMessage adds
			// to it until the first RefreshTasks.
			messageQueue = new List<MiniTaskTutorialMessage>();
			base.OnAwake();
			_bus.Subscribe<MiniTasksReceivedMessage>(OnMiniTasksReceived);
			_bus.Subscribe<UpdateMiniTaskMessage>(OnTaskChanged);
			_bus.Subscribe<MiniTaskDoneMessage>(OnTaskDone);
			_bus.Subscribe<MiniTaskTutorialMessage>(OnTutMessage);
			InitViewModels();
		}

		private bool init;
		/// <summary>
		/// Tutorial messages are applied only once the slots exist and RefreshTasks has run at
		/// least once; until then they are queued so they act on real task data.
		/// </summary>
		private void OnTutMessage(MiniTaskTutorialMessage message)
		{
			if(_tasks != null && init)
			{
				HandleTutMessage(message);
			}
			else
			{
				messageQueue.Add(message);
			}
		}
		
		private void HandleTutMessage(MiniTaskTutorialMessage message)
		{			
			for(int i = 0; i < _tasks.Length; i++)
			{
				_tasks[i].SetActiveByCategory(message.taskString);
			}
		}	
		
		public void OnTaskDescriptionClicked(UnityEngine.GameObject go)
		{
			var viewModel = go.GetComponent<GalsaNia.Core.DataBinding.Binder>().GetViewModel();
			MiniTaskViewModel miniTaskViewModel = viewModel as MiniTaskViewModel;
			if(miniTaskViewModel.Task.Task != null)
			{
				miniTaskViewModel.Task.Task.DoAction();	
			}
		}

		public void TaskSelected(UnityEngine.GameObject go)
		{
			var viewModel = go.GetComponent<GalsaNia.Core.DataBinding.Binder>().GetViewModel();
			MiniTaskViewModel miniTaskViewModel = viewModel as MiniTaskViewModel;
			// The clicked slot is found by reference and toggled while every other slot is closed,
			// so at most one info panel is open.
			foreach(var task in _tasks)
			{
				if(task == miniTaskViewModel)
				{
					task.TaskInfoVisible = !task.TaskInfoVisible;
				}
				else
				{
					task.TaskInfoVisible = false;
				}
			}
		}
		
		protected override void registerServices()
		{
			base.registerServices();
			_taskManager = _serviceLocator.GetService <IMiniTaskManager>();
		}

		private void InitViewModels()
		{
			_tasks = new MiniTaskViewModel[MAX_TASK_AMOUNT];
			for(int i = 0; i < MAX_TASK_AMOUNT; i++)
			{
				UnityEngine.GameObject task = NGUITools.AddChild(Table.gameObject, Prefab);
				MiniTaskViewModel vm = task.GetComponent <MiniTaskViewModel>();
				_tasks[i] = vm;
				vm.Task = null;
			}
			
			Table.repositionNow = true;
		}

		private void OnMiniTasksReceived(MiniTasksReceivedMessage message)
		{
			RefreshTasks();
		} 
		
		private void OnTaskChanged(UpdateMiniTaskMessage message)
		{
			foreach(MiniTaskViewModel vm in _tasks)
			{
				// Slots match by the underlying ITask reference; only the first match refreshes
				// its label.
				if(vm.Task != null && vm.Task.Task == message.Task.Task)
				{
					vm.RefreshLabel();
					break;	
				}
			}
			
			Table.repositionNow = true;
		}
		
		private void OnTaskDone(MiniTaskDoneMessage message)
		{
			foreach(MiniTaskViewModel vm in _tasks)
			{
				if(vm.Task != null && vm.Task.Task == message.Task.Task)
				{
					// Clearing the slot hides it at once; RefreshTasks then refills all slots from
					// the manager's current list.
					vm.Task = null;
					break;	
				}
			}
			
			RefreshTasks();
		}
		
		private void RefreshTasks()
		{
			IUserMiniTask[] userTasks = _taskManager.GetUserTasks().ToArray();
			
			for(int i = 0; i < MAX_TASK_AMOUNT; i++)
			{
				// Only the first five user tasks are shown; e.g. two tasks fill slots 0 and 1 and
				// set slots 2 to 4 to null, which hides them.
				if(i < userTasks.Length)
				{
					_tasks[i].Task = userTasks[i];
				}
				else
				{
					_tasks[i].Task = null;
				}
			}
			
			Table.Reposition();
			
			// After repositioning, every child widget is marked changed so the new content is
			// redrawn.
			UIWidget[] widgets = Table.gameObject.GetComponentsInChildren<UIWidget> ();
			foreach (UIWidget widget in widgets)
			{
				widget.MarkAsChanged();
			}
			
			for(int i = 0; i < messageQueue.Count; i++)
			{
				HandleTutMessage(messageQueue[i]);
			}
			
			messageQueue.Clear();
			// From here on tutorial messages are handled immediately instead of queued.
			init = true;
		}
	}
}
