/*
 * Payment request for unlocking an employee slot at the slot's price. Once the price is validated
 * it asks for confirmation, then calls buyEmployeeSlot with the slot id and passes the result or
 * fault to the base handlers.
 */
using GalsaNia.Core;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Payment {
    public class BuyEmployeeSlotRequest : BasePaymentRequest<EmployeePaymentService, BuyEmployeeSlotResponse> {
        private IEmployeeSlot _slot;

        public BuyEmployeeSlotRequest(IEmployeeSlot slot, EmployeePaymentService paymentService): base(slot.Price, 1, paymentService) {
			_slot = slot;
        }

		protected override void OnValidatePriceSuccess() {
			ShowConfirmationPopup(Loca.Get("purchase_employee_slot_title"), Loca.Get("purchase_employee_slot_text"), "workers_group_n");
		}

        protected override void PerformPurchase() {
			Service.BuyEmployeeSlot(_slot.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
