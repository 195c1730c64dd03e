/*
 * Payment response whose data field holds the unlocked slot, which EmployeeManager copies into its
 * local slot.
 */
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Payment {
    public class BuyEmployeeSlotResponse : PaymentResponse {
		[JsonProperty("data")]
		public VOEmployeeSlot UnlockedSlot;
    }
}
