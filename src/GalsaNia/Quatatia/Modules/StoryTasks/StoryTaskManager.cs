/*
 * Keeps the client's story task state. On initialization it loads story task definitions, sub-task
 * definitions and the user's sub-tasks from the backend, links them, and creates a progress
 * evaluator for each user sub-task. When an evaluator reports fulfilled, the sub-task is sent for
 * evaluation. The reply updates progress and, if the whole story task is done, publishes XP and
 * rewards and reloads balance and notifications. Level-ups add user sub-tasks, and two backend
 * notification types become popups. The query methods read the shared lookup lists, which are
 * filled by the first response.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Utils;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
    using GalsaNia.Quatatia.Modules.Rewards.Messages;
    using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
    using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
    using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
    using GalsaNia.Quatatia.Modules.Tasks;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.User.Messages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class StoryTaskManager : InitializableService, IStoryTaskManager
	{
		/// <summary>
		/// Backend notification type codes, routed to the received and done handlers that are
		/// registered in the constructor.
		/// </summary>
		private const int EN_NOTIFICATION_TYPE_NEW_STORYTASK = 160;
		private const int EN_NOTIFICATION_TYPE_STORY_TASK_DONE = 161;
		
		private StoryTaskService _service;
		private ITaskFactory _taskFactory;
		private IBackendNotificationManager _notifications;
		private IPaymentManager _payment;
        private IBalanceProvider _balance;

		List<IStoryTask> _storyTasks;

		List<IStorySubTask> _storySubTasks;

		List<VOUserStorySubTask> _userSubTasks;

		
		public StoryTaskManager (IMessageBus messageBus, StoryTaskService taskService, IBackendNotificationManager notifications, ITaskFactory taskFactory, IPaymentManager payment)
			: base (messageBus)
		{
			messageBus.Subscribe<LevelUp> (onLevelUp);
			_service = taskService;
			_taskFactory = taskFactory;
			_notifications = notifications;
			_payment = payment;
            _balance = ServiceLocator.Instance.GetService<IBalanceProvider>();

			// Each handler returns the popup config that the notification manager shows for that
			// type.
			notifications.AddNotificationHandler (EN_NOTIFICATION_TYPE_NEW_STORYTASK, OnStoryTaskReceived);
			notifications.AddNotificationHandler (EN_NOTIFICATION_TYPE_STORY_TASK_DONE, OnStoryTaskDone);
		}

		public override InitPriority Priority
		{
			get { return InitPriority.SERVICE; }
		}

		protected override void InitializeSelf()
		{
			_service.getStoryTasksInfo.OnComplete += getStoryTasksInfo_OnComplete;
			_service.getStoryTasksInfo.OnError += getStoryTasksInfo_OnError;

			_service.evaluateUserStorySubTask.OnComplete += assumeStorySubTaskFinished_OnComplete;
			_service.evaluateUserStorySubTask.OnError += evaluateUserStorySubTask_OnError;

			_service.storyTaskRead.OnComplete += storyTaskRead_OnComplete;
			_service.storyTaskRead.OnError += storyTaskRead_OnError;

			// The handlers are attached before the request is sent, so the reply is handled when
			// it arrives.
			_service.GetStoryTasksInfo ();
		}

		protected override void DeInitializeSelf()
		{
			_service.getStoryTasksInfo.OnComplete -= getStoryTasksInfo_OnComplete;
			_service.getStoryTasksInfo.OnError -= getStoryTasksInfo_OnError;

			_service.evaluateUserStorySubTask.OnComplete -= assumeStorySubTaskFinished_OnComplete;
			_service.evaluateUserStorySubTask.OnError -= evaluateUserStorySubTask_OnError;

			_service.storyTaskRead.OnComplete -= storyTaskRead_OnComplete;
			_service.storyTaskRead.OnError -= storyTaskRead_OnError;

			// Removes the evaluator subscriptions made in AddUserSubTask. The list is null if no
			// response has arrived.
			if (_userSubTasks != null)
			{
				foreach (var sub in _userSubTasks)
				{
					sub.TaskEvaluator.OnTaskFullfilled -= OnStorySubTaskDone;
				}
			}
		}


		public void StoryTaskRead(int storyTaskId)
		{
			_service.StoryTaskRead (storyTaskId);
		}

		public void OnStorySubTaskDone(object sender, TaskEventArgs e)
		{
			// Maps the evaluator that raised the event back to its user sub-task by reference.
			// Sub-tasks already marked fulfilled are not sent again.
			var sub = _userSubTasks.Find ((VOUserStorySubTask task) => 
			{
				return task.TaskEvaluator == e.Task;
			});

			if (!sub.WasFullfilled)
				_service.EvaluateUserStorySubTask (sub.Id);
		}

		/// <summary>
		/// Returns true when any unfinished sub-task is unread, and false before any data has
		/// loaded.
		/// </summary>
		public bool HasNewStoryTasks()
		{
			if (_userSubTasks != null)
			{
				foreach (var task in _userSubTasks)
				{
					if (!task.WasFullfilled && !task.Read)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Collects the distinct story tasks that have at least one user sub-task, sorts them by
		/// ascending level and pairs each with its user sub-tasks; for example, sub-tasks of tasks
		/// 7, 3 and 7 with levels 5 and 2 give [task 3, task 7].
		/// </summary>
		public IEnumerable<StoryTaskInfo> GetUnlockedTasks()
		{
			List<StoryTaskInfo> infos = new List<StoryTaskInfo> ();

			List<IStoryTask> uniqueStoryTaskList = new List<IStoryTask>();
			foreach(var task in _userSubTasks)
			{
				var id = GetStoryTask(task.StorySubTask.StoryTaskId);
				// GetStoryTask returns the same instance for the same id, so this keeps one entry
				// per story task.
				if(!uniqueStoryTaskList.Contains(id))
				{
					uniqueStoryTaskList.Add(id);
				}
			}

			uniqueStoryTaskList.Sort(StoryTaskLevelSort);

			foreach(var task in uniqueStoryTaskList)
			{
				StoryTaskInfo info = new StoryTaskInfo () { Task = task, SubTasks = GetUserStorySubTasks (task.Id) };

				infos.Add (info);
			}

			return infos;
		}

		/// <summary>
		/// Comparison for List.Sort. List.Sort is unstable, so tasks of equal level keep no
		/// guaranteed order.
		/// </summary>
		private int StoryTaskLevelSort(IStoryTask task1, IStoryTask task2)
		{
			return task1.Level.CompareTo (task2.Level);
		}

		private IEnumerable<VOUserStorySubTask> GetUserStorySubTasks(int id)
		{
			List<VOUserStorySubTask> tasks = new List<VOUserStorySubTask> ();

			foreach (VOUserStorySubTask task in _userSubTasks)
			{
				if (task.StorySubTask.StoryTaskId == id)
					tasks.Add (task);
			}

			return tasks;
		}

		IStoryTask GetStoryTask(int id)
		{
			// List.Find yields null when no story task has this id.
			return _storyTasks.Find ((IStoryTask task) => task.Id == id);
		}

		IStorySubTask GetStorySubTask(int id)
		{
			return _storySubTasks.FirstOrDefault ((IStorySubTask task) => task.Id == id);
		}

		#region DEBUG
		/// <summary>
		/// Returns the live internal list itself.
		/// </summary>
		public IEnumerable<VOUserStorySubTask> GetUserStorySubTasks()
		{
			return _userSubTasks;
		}

		VOUserStorySubTask GetUserStorySubTask(int id)
		{
			return _userSubTasks.Find ((VOUserStorySubTask task) => task.Id == id);
		}
		#endregion


		private void onLevelUp(LevelUp message)
		{
			// Each new story task's user sub-tasks go through AddUserSubTask, so they get
			// evaluators just like the loaded ones.
			foreach (NewUserStoryTask storyTask in message.NewStoryTasks)
			{
				foreach(VOUserStorySubTask sub in storyTask.UserSubTasks)
				{
					AddUserSubTask (sub);
				}
			}
		}

		private void getStoryTasksInfo_OnComplete(GetStoryTasksInfoResponse response)
		{
			// All three lists are rebuilt from scratch on each response.
			_storyTasks = response.story_tasks.Cast<IStoryTask>().ToList();
			_storySubTasks = response.story_sub_tasks.Cast<IStorySubTask>().ToList();
			_userSubTasks = new List<VOUserStorySubTask> ();

			// Links each sub-task definition to its parent story task.
			foreach (var subTask in _storySubTasks)
			{
				subTask.StoryTask = GetStoryTask (subTask.StoryTaskId);
			}

			foreach (var sub in response.user_sub_tasks)
			{
				AddUserSubTask (sub);

				// XP and balance granted with a user sub-task in this response are applied at
				// once, one message or balance update per sub-task.
				if (sub.granted_xp != null)
				{
					_bus.Publish (new XpReceivedMessage (this, sub.granted_xp));
				}

				if (sub.rewards != null)
				{
					_balance.UpdateBalance (new BalanceChange(sub.rewards.BalanceGain, sub.rewards.BalancePremiumGain));
				}
			}

			// The manager is marked initialized only after all lookups are filled, and only then
			// are listeners told that the data is available.
			IsInitializedSelf = true;
			_bus.Publish<StoryTasksReceivedMessage> (new StoryTasksReceivedMessage (this));
		}

		private void AddUserSubTask(VOUserStorySubTask userSub)
		{
			// The definition is resolved first because its Task feeds the factory, together with
			// the user's count and progress.
			userSub.StorySubTask = GetStorySubTask(userSub.StorySubTaskId);
			var eval = _taskFactory.CreateTask(userSub.StorySubTask.Task, userSub.Count, userSub.Progress);
			eval.OnTaskFullfilled += OnStorySubTaskDone;

			userSub.TaskEvaluator = eval;
			
			_userSubTasks.Add (userSub);
		}

		private void assumeStorySubTaskFinished_OnComplete(EvaluateUserStorySubTaskResponse response)
		{
			Logger.Log ("[StoryTaskManager] assumeStorySubTaskFinished_OnComplete", LogLevel.INFO);
			VOUserStorySubTask task = GetUserStorySubTask (response.UserStorySubTaskId);

			// A done sub-task gets the server's completion time and full progress, and its
			// evaluator is told it is done. Otherwise only the server's progress is applied; for
			// example, a reply with progress 3 sets both the stored progress and the evaluator to
			// 3.
			if (response.SubTaskDone)
            {
				Logger.Log ("[StoryTaskManager] storySubTask finished", LogLevel.INFO);
				task.CompleteDate = response.Completed;
				task.Progress = task.Target;

				task.TaskEvaluator.Done();
			}else
			{
				task.Progress = response.Progress;
				task.TaskEvaluator.UpdateProgress(response.Progress);
			}

			// Story task completion is checked independently of the sub-task branch above.
			if (response.StoryTaskDone)
			{
				StoryTaskFullfilled (response);
			}
		}
		private void StoryTaskFullfilled(EvaluateUserStorySubTaskResponse response)
		{
			Logger.Log ("[StoryTaskManager] StoryTaskFullfilled", LogLevel.INFO);
			if (response.GrantedXp != null)
			{
				_bus.Publish (new XpReceivedMessage (this, response.GrantedXp));
			}

			if (response.Rewards != null)
			{
				_bus.Publish (new RewardsReceivedMessage (this, response.Rewards));
			}

			// After the rewards are announced, the balance and notifications are reloaded from the
			// backend.
			_payment.RefreshBalance ();
			_notifications.RefreshNotifications ();

		}
			

		private NotificationConfig OnStoryTaskReceived(VOBackendNotification notification)
		{
			// The id arrives as a notification parameter and is parsed as an integer; int.Parse
			// throws if the text is not numeric.
			int storyTaskId = int.Parse (notification.Params["story_task_id"].ToString());

			var task = new StoryTaskInfo () { Task = GetStoryTask (storyTaskId), SubTasks = GetUserStorySubTasks (storyTaskId) };

			_bus.Publish (new StoryTaskReceivedMessage (this, task.Task));

			return new NotificationConfig (typeof(StoryTaskReceivedNotification), new NotificationButton[] { new NotificationButton ("OK", null) }, new StoryTaskNotificationData() {StoryTask = task, Id = notification.Id, Priority = PopupPriority.PRIORITY_NEW_TASKS});
		}

		private NotificationConfig OnStoryTaskDone(VOBackendNotification notification)
		{
			int storyTaskId = int.Parse (notification.Params["story_task_id"].ToString());

			var task = new StoryTaskInfo () { Task = GetStoryTask (storyTaskId), SubTasks = GetUserStorySubTasks (storyTaskId) };

			// Marks every sub-task of the finished story task as fulfilled, with the local current
			// time as its completion date. These are the manager's own sub-task objects, so the
			// change shows in every StoryTaskInfo built from them.
			foreach (var subTask in task.SubTasks)
			{
				subTask.WasFullfilled = true;
				subTask.CompleteDate = DateTime.Now;
			}

			_bus.Publish (new StoryTaskDoneMessage (this, task.Task));

			return new NotificationConfig (typeof(StoryTaskDoneNotification), new NotificationButton[] { new NotificationButton ("OK", null) }, new StoryTaskNotificationData() {StoryTask = task, Id = notification.Id, Priority = PopupPriority.PRIORITY_TASKS});
		}

		private void evaluateUserStorySubTask_OnError(WebError error)
		{
			Logger.Log ("[StoryTasks]evaluateUserStorySubTask failed: " + error.message, LogLevel.ERROR);
		}

		private void getStoryTasksInfo_OnError(WebError error)
		{
			Logger.Log ("[StoryTasks]getStoryTasksInfo failed: " + error.message, LogLevel.ERROR);
		}


		/// <summary>
		/// Only announces the read on the bus; the local Read flags are not changed here.
		/// </summary>
		private void storyTaskRead_OnComplete (StoryTaskReadResponse result)
		{
			_bus.Publish (new StoryTaskReadMessage (this, result.StoryTaskId));
		}

		private void storyTaskRead_OnError (WebError error)
		{
			Logger.Log ("[StoryTasks]storyTaskRead failed: " + error.message, LogLevel.ERROR);
		}
	}
}
