/*
 * JSON result of an xp grant that implements ILevel. The keys new_xp and new_level fill Xp and
 * Level, xp and level fill the Old values, and the thresholds come from nested LevelXpInfo
 * objects.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User
{
	public class ReceivedXp: ILevel
	{
		public ReceivedXp () { }

		[JsonProperty("new_xp")]
		public long Xp
		{
			get;
			set;
		}
		
		[JsonProperty("new_level")]
		public int Level
		{
			get;
			set;
		}
		
		[JsonProperty("story_tasks")]
		public List<NewUserStoryTask> NewStoryTasks;

		public long CurrentLevelXp
		{
			get
			{ return current_level_xp != null ? current_level_xp.XpNeeded : -1; }
		}

		public long NextLevelXp
		{
			get
			{ return next_level_xp != null ? next_level_xp.XpNeeded : -1; }
		}

		public LevelXpInfo next_level_xp
		{
			get;
			set;
		}
		
		public LevelXpInfo current_level_xp
		{
			get;
			set;
		}

		[JsonProperty("xp_granted")]
		public int XpGranted
		{
			get;
			set;
		}

		[JsonProperty("xp")]
		public long OldXp
		{
			get;
			set;
		}

		[JsonProperty("level")]
		public int OldLevel
		{
			get;
			set;
		}

		[JsonProperty("level_up")]
		public bool LevelUp
		{
			get;
			set;
		}

		public List<VOReward> Rewards {
			get;
			set;
		}
	}
}
