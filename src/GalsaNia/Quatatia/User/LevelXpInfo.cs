/*
 * A level number with its xp threshold, read from the JSON key xp_needed.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User
{
	public class LevelXpInfo
	{
		public LevelXpInfo ()
		{
		}

		public int Level {
			get;
			set;
		}

		[JsonProperty("xp_needed")]
		public long XpNeeded {
			get;
			set;
		}
	}
}
