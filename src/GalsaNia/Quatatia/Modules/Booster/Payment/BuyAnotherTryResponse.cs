/*
 * Payment response for buyBoosterTry; Data.RevealLeft is read from the JSON field reveal_left as a
 * boolean.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
	public class BuyAnotherTryResponse : PaymentResponse
	{
		public BuyAnotherTryData Data { get; set; }
	}
	
	public class BuyAnotherTryData
	{
		[JsonProperty("reveal_left")]
		public bool RevealLeft { get; set;}
	}
}
