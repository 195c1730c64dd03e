/*
 * Payment request for hiring an employee into a slot. Once the price is validated it shows a
 * confirmation popup with the employee's name, duration and sprite, then calls buyEmployee with
 * the slot id and employee id. After a free hire, one matching employee card is used up.
 */
using GalsaNia.Core;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Employees.Payment {
    public class BuyEmployeeRequest : BasePaymentRequest<EmployeePaymentService, BuyEmployeeResponse> {
        private IEmployeeSlot _slot;
        private IEmployee _employee;
        private ICardManager _cards;

        // a free hire (the player holds the employee's card) costs nothing
        public BuyEmployeeRequest(IEmployeeSlot slot, IEmployee employee, EmployeePaymentService paymentService, ICardManager cards) : base(employee.IsForFree ? employee.Price.Clone().SetPrice(0) : employee.Price, 1, paymentService) {
            _slot = slot; _employee = employee; _cards = cards;
        }

        protected override void OnValidatePriceSuccess() {
			ShowConfirmationPopup(Loca.Get("purchase_employee_title"), Loca.Get("purchase_employee_content", "employee", Loca.Get("employee_" + _employee.Name), "days", _employee.Duration + string.Empty), "worker_" + _employee.Type);
        }

        protected override void PerformPurchase() {
			Service.BuyEmployee(_slot.Id, _employee.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

		protected override void OnPurchasePerformed()
		{
			base.OnPurchasePerformed();

			if (_employee.IsForFree)
			{
				// The first card whose EmployeeCardInfo names this employee loses one from its
				// count; if no card matches, nothing changes.
				ICard card = _cards.GetUserCards().Where(each => each.HasCardInfo<EmployeeCardInfo>() && each.GetCardInfo<EmployeeCardInfo>().EmployeeId == _employee.Id).FirstOrDefault();

				if (card != null)
				{
					--card.Count;
				}
			}
		}
    }
}
