/*
 * Wraps the remote "Payment" service's completeCardParts call. Unlike CardPartService, it passes
 * callbacks directly instead of exposing events.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.CardParts.Payment
{
	public class CardPartPaymentService : BaseService
	{
		public CardPartPaymentService(IRemoteServices remoting)
			: base(remoting, "Payment")
		{
		}

		public void CompleteCardParts(int cardId, Action<CompleteCardPartsResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			// A new call object is created for each request, so the callbacks belong to that
			// request only.
			var call = new UpJsonCall<CompleteCardPartsResponse>(this, "completeCardParts");
			call.Call(resultCallback, errorCallback, cardId);
		}
	}
}
