/*
 * Payment response of completeCardParts; Data holds the raw JSON, from which the request reads
 * "new_count".
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.CardParts.Payment
{
	public class CompleteCardPartsResponse : PaymentResponse
	{
		public CompleteCardPartsResponse() {}

		public JToken Data { get; set; }
	}
}
