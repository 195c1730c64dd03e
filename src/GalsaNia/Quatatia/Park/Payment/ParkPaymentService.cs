/*
 * Remote service bound to the Payment endpoint; FinishBuilding sends a finishBuilding JSON call
 * with the building instance id and passes the parsed FinishBuildingResponse or WebError to the
 * given callbacks.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using System;

namespace GalsaNia.Quatatia.Park.Payment
{
	public class ParkPaymentService : BaseService
	{
		public ParkPaymentService (IRemoteServices remoting) : base (remoting, "Payment")
		{
		}

		public void FinishBuilding(int buildingInstanceId, System.Action<FinishBuildingResponse> resultCallback, System.Action<WebError> errorCallback)
		{
			UpJsonCall<FinishBuildingResponse> call = new UpJsonCall<FinishBuildingResponse>(this, "finishBuilding");
			call.Call(resultCallback, errorCallback, buildingInstanceId);
		}
	}
}
