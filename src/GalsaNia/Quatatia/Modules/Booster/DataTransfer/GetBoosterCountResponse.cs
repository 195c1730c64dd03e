/*
 * Holds the user's booster count, read from the JSON field booster_count.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
	public class GetBoosterCountResponse
	{
		[JsonProperty("booster_count")]
		public int Count { get; set;}
	}
}
