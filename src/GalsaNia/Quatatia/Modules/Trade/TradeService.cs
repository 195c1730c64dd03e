/*
 * Client for the remote "trade" service. The constructor binds one call object per remote method.
 * Each public method creates a message, lets the matching call prepare it with any arguments such
 * as an offer id, and queues it on the remote services. Results arrive through the call objects,
 * typed as JToken except for the insert price, which uses GetInserPriceResponse.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public class TradeService : BaseService
	{
		public TradeService(IRemoteServices remoting) : 
			base(remoting, "trade") {
			getTradeSlots = new UpJsonCall<JToken>(this, "getTradeSlots");
			cancelOffer = new UpJsonCall<JToken>(this, "cancelOffer");
			getOffers = new UpJsonCall<JToken>(this, "getOffers");
			// The reply to this call is read as GetInserPriceResponse instead of raw JSON.
			getInsertPrice = new UpJsonCall<GetInserPriceResponse>(this, "getInsertPrice");
			declineOffer = new UpJsonCall<JToken>(this, "declineOffer");
			}

		public UpJsonCall<JToken> getTradeSlots;

		public void GetTradeSlots() {
			WebMessage message = base.RemoteServices.CreateMessage();
			getTradeSlots.PrepareMessage(message);
			base.RemoteServices.QueueMessage(getTradeSlots, message);
			}

		public UpJsonCall<JToken> cancelOffer;

		public void CancelOffer(int offerId) {
			WebMessage message = base.RemoteServices.CreateMessage();
			// The offer id is the only argument passed to the remote call.
			cancelOffer.PrepareMessage(message, offerId);
			base.RemoteServices.QueueMessage(cancelOffer, message);
			}

		public UpJsonCall<JToken> getOffers;

		public void GetOffers() {
			WebMessage message = base.RemoteServices.CreateMessage();
			getOffers.PrepareMessage(message);
			base.RemoteServices.QueueMessage(getOffers, message);
			}

		public UpJsonCall<GetInserPriceResponse> getInsertPrice;

		public void GetInserPrice() {
			WebMessage message = base.RemoteServices.CreateMessage();
			// Sends no arguments; only the call name identifies the request.
			getInsertPrice.PrepareMessage(message);
			base.RemoteServices.QueueMessage(getInsertPrice, message);
			}

		public UpJsonCall<JToken> declineOffer;

		public void DeclineOffer(int offerId) {
			WebMessage message = base.RemoteServices.CreateMessage();
			declineOffer.PrepareMessage(message, offerId);
			base.RemoteServices.QueueMessage(declineOffer, message);
			}
}
}
