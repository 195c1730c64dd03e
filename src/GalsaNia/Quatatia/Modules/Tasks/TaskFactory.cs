/*
 * Builds tasks from colon-separated task strings whose first field selects the kind and whose last
 * field is the numeric target. Handlers register directly or through a bus message; CreateTask
 * asks them in registration order and keeps the first non-null task, then stores the string,
 * attaches the action callback and lets every handler add an icon provider. The action callback
 * parses the stored string again when invoked and runs the first action a handler offers.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskFactory : ITaskFactory
    {
		private IMessageBus _bus;
        private readonly IFactoryManager _factoryManager;
        private readonly IInstanceManager _instanceManager;
		private ICardManager _cards;
		private IStatistics _statistic;
		
		private List<ITaskHandler> _taskHandlers;

        public TaskFactory(IMessageBus bus, IFactoryManager factoryManager, 
				IInstanceManager instanceManager, ICardManager cards, IStatistics statistics)
        {
			_bus = bus;
            _factoryManager = factoryManager;
            _instanceManager = instanceManager;
			_cards = cards;
			_statistic = statistics;
			_taskHandlers = new List <ITaskHandler>();
			
			bus.Subscribe <RegisterTaskHandlerMessage>(RegisterTaskHandlerFromMessage);
        }
		
		private void RegisterTaskHandlerFromMessage(RegisterTaskHandlerMessage msg)
		{
			// The message's sender must itself be an ITaskHandler; the cast throws otherwise.
			ITaskHandler handler = (ITaskHandler) msg.Sender;
			_taskHandlers.Add(handler);
		}
		
		public void RegisterTaskHandler(ITaskHandler handler)
		{
			_taskHandlers.Add(handler);
		}
		
		public ITask CreateFinishedTask(string task)
		{
			//Task string without completed
			string[] taskString = task.Split(':');

			//Ending/Result score of the task:
			float target = ExtractTarget(taskString);
			
			return new FinishedTask(target);
		}

		public ITask CreateTask(string task, float startCount, float startProgress)
		{
			ITask iTask = null;
			
			//Task string without completed
			string[] taskString = task.Split(':');
			string taskPre = taskString[0];

			//Ending/Result score of the task:
			float target = ExtractTarget(taskString);
			
			foreach(ITaskHandler handler in _taskHandlers)
			{
				iTask = handler.CreateTask(taskPre, taskString, startCount, startProgress, target);
				if(iTask != null)
					break;
			}
			
			// A string no handler accepts is an error rather than a null result.
			if(iTask == null)
				throw new InvalidOperationException( "Cannot create task for string: " + task);
				
			iTask.TaskString = task;
			// The action is bound to this factory, so the task's action is resolved only when
			// DoAction runs, not at creation.
			iTask.Action = CreateTaskAction;
			CreateImageProvider(iTask);
			
			return iTask;
		}

		
		private void CreateTaskAction(ITask iTask)
		{
			ITaskAction action = null;
			//Task string without completed
			string taskFullString = iTask.TaskString;
			string[] taskString = taskFullString.Split (':');
			string prefix = taskString [0];
			
			foreach (ITaskHandler handler in _taskHandlers)
			{
				action = handler.CreateTaskAction(prefix, taskString);
				if(action != null)
					break;
			}
			// When no handler offers an action, nothing happens.
			if (action != null)
				action.Do();

		}
		
		private float ExtractTarget(string[] param)
		{
			return float.Parse(param[param.Length - 1]);	
		}
		
		private void CreateImageProvider(ITask iTask)
		{
			//Task string without completed
			string taskFullString = iTask.TaskString;
			string[] taskString = taskFullString.Split (':');
			string prefix = taskString [0];
			
			// Unlike task and action creation, all handlers are called here, with no early exit.
			foreach (ITaskHandler handler in _taskHandlers)
			{
				handler.CreateImageProvider(iTask, prefix, taskString);
			}
		}
    }
}
