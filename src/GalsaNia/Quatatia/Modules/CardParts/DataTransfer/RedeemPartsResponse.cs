/*
 * Result of a redeem call: the newly granted card and the remaining count of the part card used.
 */
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.CardParts.DataTransfer
{
	public class RedeemPartsResponse
	{
		public bool Success { get; set; }

		[JsonProperty("new_card")]
		public VOCard NewCard { get; set; }

		[JsonProperty("part_card_id")]
		public int PartCardId { get; set; }

		[JsonProperty("new_part_count")]
		public int NewPartCount { get; set; }
	}
}
