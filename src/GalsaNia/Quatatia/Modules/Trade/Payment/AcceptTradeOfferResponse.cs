/*
 * Payment response whose raw JSON Data the card trade manager reads for gained and lost cards.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
namespace GalsaNia.Quatatia.Modules.Trade.Payment
{

	public class AcceptTradeOfferResponse : PaymentResponse
	{
		public JToken Data {get;set;}
	}
}
