/*
 * Bus message for a level gain. It carries the old level number, the new ILevel, and the rewards
 * and story tasks that came with it, stored as passed and still replaceable through public
 * setters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages
{
	public class LevelUp:MessageBase
	{
		public LevelUp (object sender, int oldLevel, ILevel newLevel, IEnumerable<VOReward> rewards, IEnumerable<NewUserStoryTask> storyTasks) : base (sender)
		{
			OldLevel = oldLevel;
			NewLevel = newLevel;
			Rewards = rewards;
			NewStoryTasks = storyTasks;
		}

		public int OldLevel
		{
			get;
			set;
		}

		public ILevel NewLevel
		{
			get;
			set;
		}

		public IEnumerable<VOReward> Rewards
		{
			get;
			set;
		}

		public IEnumerable<NewUserStoryTask> NewStoryTasks
		{
			get;
			set;
		}
	}
}
