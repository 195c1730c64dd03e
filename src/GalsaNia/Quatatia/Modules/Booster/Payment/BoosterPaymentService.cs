/*
 * Sends booster purchases to the remote Payment service; each method builds an UpJsonCall for one
 * method name and passes its single argument, the result callback and the optional error callback.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
	public class BoosterPaymentService : BaseService
	{
		public BoosterPaymentService(IRemoteServices remoting) : base(remoting, "Payment")
		{
		}
		
		public void BuyAnotherTry(int boosterId, Action<BuyAnotherTryResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			// A new call object is made for every request instead of being kept in a field.
			var call = new UpJsonCall<BuyAnotherTryResponse>(this, "buyBoosterTry");
			call.Call(resultCallback, errorCallback, boosterId);
		}
		
		public void BuyBooster(int quality, Action<BuyBoosterResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			var call = new UpJsonCall<BuyBoosterResponse>(this, "buyBooster");
			call.Call(resultCallback, errorCallback, quality);
		}
	}
}
