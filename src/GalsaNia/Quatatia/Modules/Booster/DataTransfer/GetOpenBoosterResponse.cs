/*
 * Response body of getOpenBooster, describing the current reveal session with its available
 * boosters and prices; it implements IBoosterGameData, so BoosterOpenedMessage can carry it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
	/// <summary>
	/// festgestellte response auf methode getOpenBooster
	/// </summary>
	public class GetOpenBoosterResponse : IBoosterGameData
	{
		/// <summary>
		/// Properties without a JsonProperty attribute, such as Available and BoosterId, are
		/// matched by Newtonsoft to the JSON key of the same name, ignoring case.
		/// </summary>
		public bool Available { get; set;}
		
		[JsonProperty("reveals_left")]
		public int RevealsLeft { get; set;}
		
		[JsonProperty("cards_left")]
		public int CardsLeft { get; set;}
		
		[JsonProperty("price")]
		public VOPrice RevealPrice {get;set;}
		
		public List<VOBoosterCard> Cards {get;set;}
		
		public List<VOBoosterListEntry> Names { get; set; }
		
		public List<VOBooster> Boosters { get; set; }
		
		[JsonProperty("booster_prices")]
		public List<VOBoosterPrice> BoosterPrices { get; set; }
		
		public int BoosterId { get; set; }
	}
}
