/*
 * Renders one story task in detail: the title, an advisor or ranger portrait, an introduction or
 * finished text with the user's name, one child view per sub-task and a reward list. Assigning
 * StoryTask calls Refresh, which fills the labels at once. The layout work is deferred to a
 * coroutine that waits for the end of the frame, rebuilds the sub-tasks and rewards, and then
 * flags the layout groups to reposition. Clicking a sub-task runs its evaluator's action unless a
 * tutorial is active.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using GalsaNia.Core.DataBinding;
    using GalsaNia.Scripts.Layout;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Rewards;
    using GalsaNia.Quatatia.Modules.Tutorial;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.User;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class StoryTaskViewModel : ViewModelBehavior
	{
		public UILabel StoryTaskTitle;

		public UILabel Text;

		public LayoutGroup SubTaskContainer;

		public GameObject SubTaskPrefab;

		public PagedListConfig RewardListConfig;


		public LayoutGroup ContentLayout;

		public UISprite Advisor;

		public bool UseBigAdvisor;

		public LayoutGroup TaskContent;
		
		/// <summary>
		/// Every assignment, including the same task again, triggers a full Refresh.
		/// </summary>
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

		private StoryTaskInfo _storyTask;

		private List<GameObject> _subTasks;

		private PagedListProvider<VOReward, RewardViewModel> _rewardListProvider;
		
		private IUserManager _userManager;
		private ITutorialManager _tutorial;

		/// <summary>
		/// Both services are looked up here. OnSubTaskClicked uses the tutorial manager, and
		/// Refresh falls back to an empty username when no user manager was found.
		/// </summary>
		protected override void registerServices()
		{
			base.registerServices ();
			_userManager = _serviceLocator.GetService<IUserManager> ();
			_tutorial = _serviceLocator.GetService<ITutorialManager> ();
		}


		public void Refresh()
		{
			if(StoryTask == null)
			{
				if(StoryTaskTitle != null)
					StoryTaskTitle.text = string.Empty;

				gameObject.SetActive (false);
				return;
			}
			
			gameObject.SetActive (true);

			if(StoryTaskTitle)
			{
				StoryTaskTitle.text = Loca.Get ("story_task_" + StoryTask.Task.Name + "_title");
			}

			if(Text)
			{
				// avoid exception if user is not set (e.g. web view mode)
				var username = (_userManager!=null ? _userManager.User.Username : string.Empty  ) ;
				Text.text = (StoryTask.IsFullfilled() ? Loca.Get ("story_task_" + StoryTask.Task.Name + "_finished", "username", username) : Loca.Get ("story_task_" + StoryTask.Task.Name + "_introduction", "username", username)); 
			}
			if(Advisor != null)
			{
				// Any character other than "advisor" gets the ranger sprites.
				bool isAdvisor = StoryTask.Task.Character == "advisor";

				// The big sprites also depend on state: a fulfilled task uses the "_new" variants.
				if(this.UseBigAdvisor)
				{
					if(StoryTask.IsFullfilled())
					{
						if(isAdvisor)
							Advisor.spriteName = "zoo_director_new";
						else
							Advisor.spriteName = "zoo_ranger_new";
					}else
					{
						if(isAdvisor)
							Advisor.spriteName = "zoo_director";
						else
							Advisor.spriteName = "zoo_ranger";
					}
				}else
				{
					if (isAdvisor)
						Advisor.spriteName = "advisor_icon";
					else
						Advisor.spriteName = "ranger_icon";
				}

				Advisor.Update ();
			}

			// The layout work is deferred so it runs after this frame's other updates, and each
			// Refresh starts its own coroutine.
			StartCoroutine(Reposition());
		}

		public void OnSubTaskClicked(GameObject go)
		{
			if (_tutorial.InTutorial)
				return;

			IViewModel comp = go.GetComponent<Binder> ().GetViewModel ();
			var vm = comp as StorySubTaskViewModel;

			// Sub-tasks without an evaluator ignore the click.
			if(vm.SubTask.TaskEvaluator != null)
			{
				vm.SubTask.TaskEvaluator.DoAction ();
			}
		}

		/// <summary>
		/// Runs after the end of the frame. The outer content layout is flagged last, after the
		/// inner sub-task and reward lists have been rebuilt.
		/// </summary>
		IEnumerator Reposition()
		{
			yield return new WaitForEndOfFrame ();

			if(TaskContent != null)
				TaskContent.repositionNow = true;

			if(SubTaskContainer != null)
				RefreshSubTasks ();

			if(RewardListConfig != null)
				RefreshRewards ();

			if(ContentLayout != null)
				ContentLayout.repositionNow = true;
		}

		

		
		private void RefreshSubTasks()
		{
			// The first call only creates the list. Later calls destroy the views spawned before,
			// so sub-tasks are not duplicated across refreshes.
			if (_subTasks == null)
				_subTasks = new List<GameObject> ();
			else
				RemoveSubTasks ();

			foreach (VOUserStorySubTask sub in StoryTask.SubTasks)
			{
				GameObject subTaskView = NGUITools.AddChild (SubTaskContainer.gameObject, SubTaskPrefab);
				var subTask = subTaskView.GetComponent<StorySubTaskViewModel> ();
				subTask.SubTask = sub;
				_subTasks.Add (subTaskView);
			}

			SubTaskContainer.repositionNow = true;
		}

		private void RemoveSubTasks()
		{
			foreach (GameObject go in _subTasks)
			{
				NGUITools.Destroy (go);
			}

			_subTasks = new List<GameObject> ();
		}

	

		

		private void RefreshRewards()
		{
			// The provider is built once and reused; later refreshes only push new data into it.
			if (_rewardListProvider == null)
				_rewardListProvider = new PagedListProvider<VOReward, RewardViewModel> (RewardListConfig)
            {
				UpdateDelegate = UpdateReward,
				ResetDelegate = ResetReward
			};

			List<VOReward> rewards = new List<VOReward> ();

			// XP always comes first, followed by the task's own rewards minus stored money and
			// user-task entries; for example, a task with 50 xp and rewards [StoredMoney, X] lists
			// [Xp 50, X].
			rewards.Add(new IntReward() { Type = RewardType.Xp, Value = StoryTask.Task.Xp });

			if (StoryTask.Task.Rewards != null)
			{
				foreach (VOReward reward in StoryTask.Task.Rewards)
				{
					if(reward.Type != RewardType.StoredMoney && reward.Type != RewardType.UserTask)
						rewards.Add (reward);
				}
			}

			_rewardListProvider.UpdateData (rewards);

			UITable table = RewardListConfig.GetComponent<UITable> ();

			if (table != null)
			{
				table.repositionNow = true;
			}
		}

		private void UpdateReward(RewardViewModel comp, VOReward data)
		{
			comp.Reward = data;
		}

		private void ResetReward(RewardViewModel comp)
		{
			comp.Reward = null;
		}
	}
}
