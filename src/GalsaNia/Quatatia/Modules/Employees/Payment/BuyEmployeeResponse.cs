/*
 * Payment response whose data field holds the slot as it stands after the hire.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Payment {
    public class BuyEmployeeResponse : PaymentResponse {
		[JsonProperty("data")]
		public VOEmployeeSlot UpdatedSlot;
    }
}
