/*
 * Client for the remote Payment service. Each method builds an UpJsonCall named after the server
 * method and passes its arguments positionally, along with the result callback and an optional
 * error callback.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json;
using System;
namespace GalsaNia.Quatatia.Modules.Trade.Payment
{
	public class TradePaymentService : BaseService
	{

		public TradePaymentService(IRemoteServices remoting) : base(remoting,"Payment")
		{
		}

		public void InsertTradeOffer(int offerId, int requestId,string slotType, bool randomTrade, int friendId, Action<InsertTradeOfferResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			var call = new UpJsonCall<InsertTradeOfferResponse>(this, "insertTradeOffer");
			// Argument order follows the server call: offer id, request id, slot type, random
			// flag, friend id.
			call.Call(resultCallback,errorCallback,offerId, requestId, slotType, randomTrade, friendId);

		}

		public void AcceptTradeOffer(int offerId, int offeredCardId, int requestedCardId, string slotyType, Action<AcceptTradeOfferResponse> resultCallback, Action<WebError> errorCallback = null)
		{
			var call = new UpJsonCall<AcceptTradeOfferResponse>(this, "acceptTradeOffer");
			call.Call(resultCallback, errorCallback, offerId, offeredCardId, requestedCardId, slotyType);
		}
	}
}
