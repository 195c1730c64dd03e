using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
namespace GalsaNia.Quatatia.Modules.Trade.Payment
{

	public class InsertTradeOfferResponse : PaymentResponse
	{
		/// <summary>
		/// Raw JSON payload that the card trade manager reads for gained and lost cards.
		/// </summary>
		public JToken Data {get;set;}
	}
}
