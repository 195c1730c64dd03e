/*
 * Data object for one trade offer as read from JSON: who posted it, its state and expiry, whether
 * it is personal, and the offered and requested items, both of type TTradable.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public class VOTradeOffer<TTradable>
	{
		public int Id { get; set; }

		[JsonProperty("expires_delta")]
		public DeltaTime ExpirationDeltaTime { get; set; }

		public string State { get; set; }

		[JsonProperty("user_id")]
		public int UserId { get; set; }

		[JsonProperty("is_personal")]
		public bool IsPersonalOffer { get; set; }

		public string Username { get; set; }

		public TTradable Offer { get; set; }

		public TTradable Request { get; set; }
	}
}
