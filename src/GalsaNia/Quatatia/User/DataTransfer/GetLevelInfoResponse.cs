/*
 * ILevel data read from JSON. Level and Xp bind by property name, while the two thresholds read
 * current_level_xp and next_level_xp.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class GetLevelInfoResponse:ILevel
	{
		public GetLevelInfoResponse () {}

		public int Level
		{
			get;
			set;
		}

		public long Xp
		{
			get;
			set;
		}

		[JsonProperty("current_level_xp")]
		public long CurrentLevelXp
		{
			get;
			set;
		}

		[JsonProperty("next_level_xp")]
		public long NextLevelXp
		{
			get;
			set;
		}
	}
}
