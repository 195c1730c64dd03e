/*
 * Creates a new trade offer as a paid request. Once the price is validated, it shows a popup with
 * a single price button that calls OnPopupConfirmation. The wording, and the ids that
 * PerformPurchase sends, depend on whether a friend is targeted and whether the trade asks for a
 * random card.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
namespace GalsaNia.Quatatia.Modules.Trade.Payment
{

	public class InsertTradeOfferRequest<TTradable> : BasePaymentRequest<TradePaymentService,InsertTradeOfferResponse> where TTradable:ITradable
	{

		private TTradable _offer;
		private TTradable _request;
		private IFriend _friend;
		private bool _randomTrade;
		private string _slotType;
		private Type _type;
		public InsertTradeOfferRequest(IPrice price ,TTradable offer, TTradable request, string slotType, bool randomTrade, IFriend friend,TradePaymentService paymentService, Type notificationType) : base(price,1,paymentService)
		{
			_offer = offer;
			_request = request;
			_friend = friend;
			_randomTrade = randomTrade;
			_slotType = slotType;
			_type = notificationType;
		}

		protected override void OnValidatePriceSuccess()
		{
			// A non-null friend selects the friend wording with the friend's name. A positive
			// price replaces the message with the priced variant carrying the amount and the
			// localized currency.
			var headline = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm_headline") : Loca.Get("trade_insert_offer_confirm_headline");
			var message = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm",new string[]{"friend",_friend.Name }) : GalsaNia.Quatatia.Services.Loca.Get("trade_insert_offer_confirm");
			if(_selectedPrice.Price > 0)
			{
				var amount = _selectedPrice.Price.ToString();
				var currency = Loca.Get("currency_" + _selectedPrice.Currency.ToString().ToLower());
				message = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm_price",new string[]{"friend",_friend.Name,"amount",amount,"currency",currency}) : Loca.Get("trade_insert_offer_confirm_price",new string[]{"amount",amount,"currency",currency});
			}
			var config = new NotificationConfig(_type,new NotificationButton[]{new PriceNotificationButton(_selectedPrice,OnPopupConfirmation)},new TradeNotificationData<TTradable>(){
				Title = headline,
				Content = message,
				Offer = _offer,
				Request = _request,
				LeftSubTitle = Loca.Get("trade_declined_offer_offered_card_headline"),
				RightSubTitle = Loca.Get("trade_declined_offer_requested_card_headline")
			});
			Bus.Publish(new ShowPopupMessage(this,config));
		}

		protected override void PerformPurchase()
		{
			// A random trade sends 0 instead of the requested card's id, and an offer without a
			// friend sends -1 as the friend id. For example, a random public offer of card 42
			// sends 42, 0 and -1.
			Service.InsertTradeOffer(_offer.Id,_randomTrade ? 0 : _request.Id, _slotType,_randomTrade,_friend != null ? _friend.Id: -1,OnPerformPurchaseResult,OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(InsertTradeOfferResponse response)
		{
			base.OnPerformPurchaseSuccess(response);
		}
	}
}
