using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster.DataTransfer
{
	/// <summary>
	/// festgestellte resposne auf methode revealCard
	/// </summary>
	public class RevealCardResponse
	{
		/// <summary>
		/// evtl. error string
		/// </summary>
		public string Error { get; set;}
		
		/// <summary>
		/// Same keys as in GetOpenBoosterResponse, so both carry the reveal state after a call.
		/// </summary>
		[JsonProperty("reveals_left")]
		public int RevealsLeft { get; set;}
		
		[JsonProperty("cards_left")]
		public int CardsLeft { get; set;}
		
		[JsonProperty("price")]
		public VOPrice RevealPrice {get;set;}
		
		/// <summary>
		/// aufgedeckte Carte (entweder random Carte oder geklickte Carte)
		/// </summary>
		public VOBoosterCard Card { get; set;}
		
		/// <summary>
		/// SlotId der RevealCard
		/// </summary>
		[JsonProperty("nr")]
		public int SlotId { get; set;}
	}
}
