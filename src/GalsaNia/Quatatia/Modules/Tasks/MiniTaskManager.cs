/*
 * Keeps the player's short-lived tasks in step with the backend. Initialization fetches the task
 * templates, then the player's tasks with their progress, and only that second reply marks the
 * service initialized. Each player task is paired with a local game task. That game task's
 * fulfilled event triggers a server evaluation, and its progress event publishes an update
 * message. New tasks are requested every tenth simulation tick outside the tutorial, or when the
 * tutorial asks for them. A completed evaluation grants XP, removes the task and may show a popup
 * linked to the closest unfinished achievement.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;

using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;

namespace GalsaNia.Quatatia.Modules.Tasks 
{
	/// <summary>
	/// MiniTaskManager
	/// </summary>
	public class MiniTaskManager : InitializableService, IMiniTaskManager, ITutorialActionExecuter
	{
		/// <summary>
		/// Cap checked against the current size of _userTasks before each generation request.
		/// </summary>
		private const int MAX_TASKS = 5;
		private TaskService _taskService;
		/// <summary>
		/// Simulation ticks counted outside the tutorial since the last generation attempt;
		/// OnSimTick resets it on reaching _refreshTasksOnTick.
		/// </summary>
		private int _ticks;
		/// <summary>
		/// Player's active tasks. This is null until the first getUserTasksAndProgress reply
		/// replaces it with a fresh list, so any method that reads or adds to it depends on that
		/// reply having arrived.
		/// </summary>
		private List<IUserMiniTask> _userTasks;
		/// <summary>
		/// Task templates from the last getTasks reply, looked up by id whenever a player task is
		/// added.
		/// </summary>
		private List<IMiniTask> _tasks;
		private IUserLevelProvider _userManager;
		private ITaskFactory _taskManager;
		private ISettingsManager _settings;
		private ITutorialManager _tutorialManager;
		private IAchievementManager _achievementManager;
		private ICardManager _cards;

		/// <summary>
		/// Initializes a new instance of the <see cref="GalsaNia.Quatatia.Modules.Tasks.MiniTaskManager"/> class.
		/// </summary>
		/// <param name="taskService">Task service.</param>
		/// <param name="userManager">User manager.</param>
		/// <param name="bus">Bus.</param>
		public MiniTaskManager(TaskService taskService, ITaskFactory taskManager, IFactoryManager factoryManager, IUserLevelProvider userManager, IMessageBus bus, ISettingsManager settings, ITutorialManager tutorialManager, IAchievementManager achievementManager, ICardManager cards) : base (bus)
		{
			_taskService = taskService;
			_userManager = userManager;
			_settings = settings;
			_tutorialManager = tutorialManager;
			_achievementManager = achievementManager;
			_cards = cards;
			_taskManager = taskManager;
		}

		public override InitPriority Priority
		{
			get
			{
				return InitPriority.LEVEL_7;
			}
		}

		protected override void InitializeSelf()
		{
			// Handlers must be attached before RefreshTasks at the end sends the first request,
			// otherwise its reply would have no listener.
			_taskService.getTasks.OnComplete += getTasks_OnComplete;
			_taskService.getUserTasksAndProgress.OnComplete += getUserTasksAndProgress_OnComplete;
			_taskService.evaluateUserTask.OnComplete += evaluateUserTask_OnComplete;
			_taskService.evaluateUserTask.OnError += evaluateUserTask_OnError;
			_taskService.generateTask.OnComplete += generateTask_OnComplete;
			_taskService.generateTask.OnError += generateTask_OnError;

			// Lets the tutorial trigger GenerateTasks through ExecuteAction.
			_tutorialManager.RegisterActionExecuter(this, FulfilledActionType.GenerateTasks);

			AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimTick));
			AddSubscribtionForCleanup(_bus.Subscribe<UserTaskGeneratedMessage>(OnTaskGenerated));


			// Starts the loading chain: the getTasks reply requests the user tasks, and their
			// reply marks the service initialized.
			RefreshTasks();
		}

		protected override void DeInitializeSelf()
		{
			_taskService.getTasks.OnComplete -= getTasks_OnComplete;
			_taskService.getUserTasksAndProgress.OnComplete -= getUserTasksAndProgress_OnComplete;
			_taskService.evaluateUserTask.OnComplete -= evaluateUserTask_OnComplete;
			_taskService.evaluateUserTask.OnError -= evaluateUserTask_OnError;
			_taskService.generateTask.OnComplete -= generateTask_OnComplete;
			_taskService.generateTask.OnError -= generateTask_OnError;

			_tutorialManager.DeregisterActionExecuter(this, FulfilledActionType.GenerateTasks);
			// _userTasks is still null if deinitialization happens before the user tasks reply
			// arrived.
			if(_userTasks != null)
			{
				// Detaches from each remaining game task so it no longer calls back into this
				// manager.
				foreach( var userTask in _userTasks )
				{
					userTask.Task.OnTaskProgress -= ProgressMiniTask;
					userTask.Task.OnTaskFullfilled -= AssumeMiniTaskDone;
				}
			}
		}

		public IEnumerable<IUserMiniTask> GetUserTasks()
		{
			// Returns the internal list itself, which is null before the user tasks have loaded.
			return _userTasks;
		}

		public void ExecuteAction(TutorialFulfilledAction action )
		{
			if( action.Type == FulfilledActionType.GenerateTasks )
			{
				// int.Parse throws FormatException if the action value is not an integer.
				GenerateTasks(int.Parse(action.Value));
			}
		}

		private IMiniTask GetTask(int id)
		{
			// Returns null when no template has that id.
			return _tasks.Find( (IMiniTask task)=>{
				return task.Id == id;
			});
		}

		private IUserMiniTask GetUserTask(int id)
		{
			return _userTasks.Find( (IUserMiniTask task)=>{
				return task.Id == id;
			});
		}

		private void RemoveUserTask(IUserMiniTask task)
		{
			_userTasks.Remove(task);
		}

		private void RefreshTasks()
		{
			//get all tasks from backend
			_taskService.GetTasks();
		}


		private void AssumeMiniTaskDone( object sender, TaskEventArgs e )
		{
			var userTask = _userTasks.Find( (IUserMiniTask miniTask)=>{
				return miniTask.Task == e.Task;
			});

			// Evaluating prevents a second evaluation request while one is outstanding;
			// evaluateUserTask_OnComplete clears it at its end. A fulfilled event from a game task
			// not found in _userTasks is ignored.
			if( userTask != null && !userTask.Evaluating )
			{
				userTask.Evaluating = true;

				_taskService.EvaluateUserTask(userTask.Id);
			}
		}

		private void ProgressMiniTask( object sender, TaskEventArgs e )
		{
			var userTask = _userTasks.Find( (IUserMiniTask miniTask)=>{
				return miniTask.Task == e.Task;
			});

			// The result of Find for the reporting game task is published as is.
			_bus.Publish( new UpdateMiniTaskMessage(this, userTask) );
		}

		private void GenerateTasks(int count)
		{
			//check how many tasks are there and limit max amount
			if( _userTasks.Count < MAX_TASKS )
			{
				// The reply is handled in generateTask_OnComplete, which adds the returned tasks
				// and announces them.
				_taskService.GenerateTask();
			}
		}

		private const int _refreshTasksOnTick = 10;
		private void OnSimTick( SimTickMessage msg )
		{
			// During the tutorial the counter neither advances nor resets, so counting resumes
			// where it stopped.
			if(!_tutorialManager.InTutorial )
			{
				//tick counter
				_ticks++;

				// With _refreshTasksOnTick = 10, ticks 1 to 9 only count. On the tenth the counter
				// returns to 0 and a generation is attempted, still subject to the MAX_TASKS cap.
				if( _ticks >= _refreshTasksOnTick )
				{
					_ticks = 0;
					GenerateTasks(1);
				}
			}
		}

		private void OnTaskGenerated( UserTaskGeneratedMessage msg )
		{
			// Tasks pushed through the bus start with zero progress.
			AddUserTask(msg.Task, 0f);
			_bus.Publish( new MiniTasksReceivedMessage(this) );
		}

		private void getTasks_OnComplete(GetTasksResponse response)
		{
			// Replaces the whole template list on every reply.
			_tasks = response.Cast<IMiniTask>().ToList();
			//get all userTasks

			if( !IsInitialized )
			{
				// Only a reply received before initialization goes on to load user tasks; later
				// template refreshes stop here.
				_taskService.GetUserTasksAndProgress();
			}
		}

		private void CreateUserTasks(List<UserTaskAndProgress> tasks)
		{
			//create a UserTask class which hold progress and task
			foreach( UserTaskAndProgress task in tasks )
			{
				//check if reward has been granted already
				if( task.TaskDone )
				{
					// A task the server already reports done is not added to the list; its XP is
					// granted and the done message published instead.
					_userManager.GrantedXp(task.GrantedXp);
					_bus.Publish( new MiniTaskDoneMessage(this, task.UserTask) );
				}
				else
				{
					AddUserTask(task.UserTask, task.Progress);
				}
			}
		}

		public IUserAchievement GetAchievementForMiniTask( IUserMiniTask miniTask )
		{
			var achievements = _achievementManager.GetUserAchievements();
			// The fields of the task string are compared with each achievement's fields position
			// by position.
			string[] taskParams = miniTask.Task.TaskString.Split(':');

			//This is war! Disguised as ... Whatever.
			if(taskParams[0] == "trash" || taskParams[0] == "emptycans")
			{
				taskParams[0] = "removetrash";
			}

			IUserAchievement bestAchievement = null;
			int maxHierarchyLevel = 0;
			// Tasks with more than two fields must match on at least two fields; shorter ones need
			// only one.
			int minHierarchyLevel = taskParams.Length > 2 ? 2 : 1;
			var achievementsList = achievements.Where(each => !each.IsFinished());
			foreach( IUserAchievement achievement in achievementsList )
			{
				string[] achievementParams = achievement.Task.TaskString.Split(':');
				// Walks the achievement's fields while they equal the task's field at the same
				// position; the depth reached decides the choice. Example: task build:animal:3
				// needs depth 2. Achievement build:animal:5 reaches depth 2 at i = 1, becomes best
				// with maxHierarchyLevel 2, and then breaks at i = 2. Achievement build:animal:3
				// later reaches depth 3 and replaces it.
				for( int i = 0; i < achievementParams.Length; i++ )
				{
					if(taskParams.Length > i && achievementParams[i] == taskParams[i])
					{
						//Same fulfillment criteria, and matching hierarchy level, FINALLY! ...
						if(i + 1 > maxHierarchyLevel && i + 1 >= minHierarchyLevel)
						{
							maxHierarchyLevel = i + 1;
							bestAchievement = achievement;

						}
						//In same task category, find max progress
						else if(bestAchievement != null && (i+1) == maxHierarchyLevel && (i+1) >= minHierarchyLevel && achievement.Task.CurrentProgress > bestAchievement.Task.CurrentProgress)
						{
							bestAchievement = achievement;
						}
						//Cards and stuff... Find the best show-case :)
						else if(bestAchievement != null && (i+1) == maxHierarchyLevel && (i+1) >= minHierarchyLevel && achievement.Task.CurrentProgress == bestAchievement.Task.CurrentProgress)
						{
							//Similar achievements can have only build new / build cards with different levels
							string[] bestParams = bestAchievement.Task.TaskString.Split(':');
							string[] currentParams = achievement.Task.TaskString.Split(':');

							if(currentParams[0].Equals("build") && bestParams[0].Equals("build") ||
							   currentParams[0].Equals("buildnew") && bestParams[0].Equals("buildnew"))
							{
								// On equal progress, the achievement whose card category has the
								// smaller lowest Price.MinLevel wins. Both arrays are indexed at
								// positions 1 and 2 here.
								if(GetTaskCategoryMinMinLevel(currentParams) < GetTaskCategoryMinMinLevel(bestParams))
								{
									bestAchievement = achievement;
								}
							}
						}
					}
					else
					{
						break;
					}
				}
			}

			// Null when no unfinished achievement matched to the required depth.
			return bestAchievement;
		}

		private int GetTaskCategoryMinMinLevel(string[] taskParams)
		{
			int category;
			CardType type = CardUtils.ConvertToCardType(taskParams[1]);
			// 9999 is returned when the third field is not an integer or no card has that
			// category, so such an entry loses the tie-break in GetAchievementForMiniTask.
			int minLevel = 9999;
			bool matchCategory = int.TryParse(taskParams[2], out category);
			if(matchCategory)
			{
				//Find smallest min level show-case
				var allCards = _cards.GetCards().Where(each => each.category == category); 
				foreach(var card in allCards)
				{
					if(card.Price.MinLevel < minLevel)
					{
						minLevel = card.Price.MinLevel;
					}
				}
			}

			return minLevel;
		}

		private void AddUserTask(VOUserMiniTask userTask, float progress = 0)
		{			
			// Precondition: the template for TaskId must already be in _tasks, and _userTasks must
			// exist, so both load replies must have arrived first.
			IUserMiniTask task = userTask;
			
			//create specific game task
			task.TaskTemplate = GetTask(userTask.TaskId);


			// The stored progress is passed in so that a task loaded mid-way resumes at the
			// server's value.
			var gameTask = _taskManager.CreateTask(task.TaskTemplate.Task, task.ServerCount, progress);
			// Both handlers find the user task again by comparing against this game task
			// reference.
			gameTask.OnTaskFullfilled += AssumeMiniTaskDone;
			gameTask.OnTaskProgress += ProgressMiniTask;
			
			task.Task = gameTask;



			_userTasks.Add(task);
		}

		private void evaluateUserTask_OnComplete(EvaluateUserTaskResponse response )
		{
			// task may be null if the id is unknown; such responses are ignored.
			IUserMiniTask task = GetUserTask(response.UserTaskId);
			if( task == null )
			{
				return;
			}

			//if true remove UserTask
			if( response.TaskDone )
			{				
				_userManager.GrantedXp(response.GrantedXp);

				//task is done
				task.Task.Done();
				// The task leaves the list before the popup, but the local variable still holds it
				// for the messages below.
				RemoveUserTask(task);
				//Not during tutorial and popup for achievements
				if ((_settings.Settings.PopupNotificationFilterLevel & NotificationFilter.Miniquests) == NotificationFilter.None)
				{
					// This branch is reached only when the Miniquests bit is absent from the
					// player's popup filter level.
					IUserAchievement achievement = GetAchievementForMiniTask(task);

					//Additional data MUST be a list of PopupDisplayData
					List< PopupDisplayData > additionalData = new List<PopupDisplayData> 
					{
							  new PopupDisplayData() {
											Value= StringUtils.FormatNumber(response.GrantedXp.XpGranted) + string.Empty,
											ValueType = PopupDisplayData.ValueTypes.Xp,
											Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty)
											}
					};

					// The achievement popup is used only outside the tutorial. In the tutorial, or
					// without a matching achievement, the standard popup shows the same task text
					// and XP.
					if(achievement != null && !_tutorialManager.InTutorial)
					{
						_bus.Publish( new ShowPopupMessage(this, new NotificationConfig(typeof(MiniTaskFinishedNotification), new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok"), null) }, 
						                                                                new MiniTaskFinishedNotificationData { Title = Loca.Get("popup_taks_done_title"),
							SubTitle = Loca.Get("popup_taks_done_text"),
							Content = TaskUtils.GetTaskText(task.TaskTemplate.Name, task.Task),
							AdditionalData = additionalData,
							Icon = task.TaskTemplate.GetBigSpriteName(),
							AchievementData = new PopupDisplayData() {
											ValueObject = achievement,
											Value = StringUtils.FormatNumber(achievement.Task.CurrentProgress) + "/" + StringUtils.FormatNumber(achievement.Task.Target),
											ValueType = PopupDisplayData.ValueTypes.Achievement,
											Description = Loca.Get("achievement_" + achievement.Template.Name + "_name", "quality", Loca.Get("achievement_quality_" + ((int)achievement.Template.Quality )))
											}})));
					}
					else
					{
						_bus.Publish( new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok"), null) }, 
						   	new StandardNotificationData
							{
								Title 		   = Loca.Get("popup_taks_done_title"),
								SubTitle 	   = Loca.Get("popup_taks_done_text"),
								Content 	   = TaskUtils.GetTaskText(task.TaskTemplate.Name, task.Task),
								AdditionalData = additionalData,
								Icon		   = task.TaskTemplate.GetBigSpriteName()
							})));
					}
				}

				_bus.Publish(new MiniTaskDoneMessage(this, task));

				// An evaluation reply can carry new tasks; they take the same path as a generation
				// reply.
				if(response.newTasks != null && response.newTasks.Count > 0)
				{
					//Have been included in the response for a specific reason according to API specs					
					generateTask_OnComplete(response.newTasks);
				}

			}
			else
			{
				// When the task is not done, the server's progress is pushed into the local game
				// task.
				task.Task.UpdateProgress( response.Progress );
			}

			//release
			if( task != null )
			{
				task.Evaluating = false;
			}
		}

		private void evaluateUserTask_OnError(WebError error)
		{
			Logger.Log("[Tasks]Error trying to evaluate task: " + error.message, LogLevel.Error);
		}

		private void getUserTasksAndProgress_OnComplete(List<UserTaskAndProgress> response)
		{
			// Each reply rebuilds the list from scratch before the tasks are created.
			_userTasks = new List<IUserMiniTask>();

			CreateUserTasks(response);
			_bus.Publish( new MiniTasksReceivedMessage(this) );

			if( !IsInitialized )
			{
				IsInitializedSelf = true;
			}

			_bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
		}

		private void generateTask_OnError(WebError error)
		{
			Logger.Log("[Tasks]GenerateTask failed: " + error.message, LogLevel.Error);
		}

		private void generateTask_OnComplete(List<VOUserMiniTask> response)
		{
			// A null reply adds nothing and publishes nothing.
			if( response != null )
			{
				foreach( VOUserMiniTask task in response )
				{
					AddUserTask(task);
				}

				_bus.Publish( new MiniTasksReceivedMessage(this) );
			}
		}
	}
}
