/*
 * Holds the server's answer about the rewards unlocked at the next level: the old and new level
 * numbers read from JSON, plus lists of cards and reward entries.
 */
using GalsaNia.Quatatia.Modules.Cards;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards.DataTransfer
{
	public class GetLevelUnlockRewardsResponse : ILevelUnlockRewards
	{
		[Newtonsoft.Json.JsonProperty("old_level")]
		public int OldLevel 
		{
			get; 
			set;
		}
		[Newtonsoft.Json.JsonProperty("new_level")]
		public int NewLevel
		{
			get; 
			set; 
		}
		public List<VOCard> Cards 
		{ 
			get; 
			set; 
		}
		public List<LevelupRewardData> Rewards 
		{ 
			get; 
			set; 
		}
	}
}
