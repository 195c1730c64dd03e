/*
 * Sends the Payment service's buyEmployee and buyEmployeeSlot calls, creating a new call object
 * for each purchase and passing the ids as arguments in the order shown. The result callback
 * receives the typed response, and the error callback is optional.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Payment {
    public class EmployeePaymentService : BaseService {
		public EmployeePaymentService(IRemoteServices remoting) : base(remoting, "Payment") {

        }

		public void BuyEmployee(int slotId, int employeeId, Action<BuyEmployeeResponse> resultCallback, Action<WebError> errorCallback = null) {
			UpJsonCall<BuyEmployeeResponse> call = new UpJsonCall<BuyEmployeeResponse>(this, "buyEmployee");
			call.Call(resultCallback, errorCallback, slotId, employeeId);
		}

		public void BuyEmployeeSlot(int id, Action<BuyEmployeeSlotResponse> resultCallback, Action<WebError> errorCallback = null) {
			UpJsonCall<BuyEmployeeSlotResponse> call = new UpJsonCall<BuyEmployeeSlotResponse>(this, "buyEmployeeSlot");
			call.Call(resultCallback, errorCallback, id);
		}
    }
}
