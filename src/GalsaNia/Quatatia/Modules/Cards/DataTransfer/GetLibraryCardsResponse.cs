/*
 * Reply to the library request, holding the user's card entries and a list of integers read from
 * unlocked_cards.
 */
namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
	using System.Collections.Generic;
	using Newtonsoft.Json;

	public class GetLibraryCardsResponse
	{
		public GetLibraryCardsResponse()
		{
		}

		public List<Cards.UserHasCardData> Library { get; set; }

		[JsonProperty("unlocked_cards")]
		public List<int> UnlockedCards { get; set; }
	}
}
