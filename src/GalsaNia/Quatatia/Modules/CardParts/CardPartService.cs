/*
 * Wraps the remote "trade" service calls for card parts. It exposes the two call objects so that
 * CardPartManager can subscribe to their completion and error events. It queues one message per
 * request.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.CardParts.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.CardParts
{
	public class CardPartService : BaseService
	{
		/// <summary>
		/// Public so callers can attach OnComplete and OnError handlers; results arrive only
		/// through those events.
		/// </summary>
		public UpJsonCall<GetCardPartsResponse> getCardParts;
		public UpJsonCall<RedeemPartsResponse> redeemParts;

		public CardPartService(IRemoteServices remoting)
			: base(remoting, "trade")
		{
			getCardParts = new UpJsonCall<GetCardPartsResponse>(this, "getCardParts");
			redeemParts = new UpJsonCall<RedeemPartsResponse>(this, "redeemParts");
		}

		public void GetCardParts()
		{
			var msg = RemoteServices.CreateMessage();
			getCardParts.PrepareMessage(msg);
			RemoteServices.QueueMessage(getCardParts, msg);
		}

		public void RedeemParts(int cardId)
		{
			var msg = RemoteServices.CreateMessage();
			// The card id is passed as the call's argument.
			redeemParts.PrepareMessage(msg, cardId);
			RemoteServices.QueueMessage(redeemParts, msg);
		}
	}
}
