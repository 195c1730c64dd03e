/*
 * Accepts an existing trade offer as a paid request. Once the price is validated, a yes/no popup
 * of the supplied notification type asks for confirmation, and the yes button calls
 * OnPopupConfirmation. PerformPurchase then sends the offer id, both card ids and the slot type to
 * the trade payment service.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia;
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

	public class AcceptTradeOfferRequest<TTradable> : BasePaymentRequest<TradePaymentService,AcceptTradeOfferResponse> where TTradable:ITradable
	{
		private VOTradeOffer<TTradable> _offer;
		private string _slotType;
		private Type _type;
		public AcceptTradeOfferRequest(VOTradeOffer<TTradable> offer, IPrice price ,string slotType,TradePaymentService paymentService,Type notificationType) : base(price,1,paymentService)
		{
			_offer = offer;
			_slotType = slotType;
			_type = notificationType;
		}

		protected override void OnValidatePriceSuccess()
		{
			var headline = _offer.IsPersonalOffer ? GalsaNia.Quatatia.Services.Loca.Get("trade_accept_friend_offer_confirm_headline") : GalsaNia.Quatatia.Services.Loca.Get("trade_accept_offer_confirm_headline");
			var message = _offer.IsPersonalOffer ? GalsaNia.Quatatia.Services.Loca.Get("trade_accept_friend_offer_confirm",new string[]{"friend",_offer.Username}) : GalsaNia.Quatatia.Services.Loca.Get("trade_accept_offer_confirm");
			// Personal offers name the friend. A positive price replaces the wording with the
			// priced variant, including the amount and a currency label looked up as "currency_"
			// plus the lowercased currency, so a currency printing as "Gold" uses "currency_gold".
			if(_selectedPrice.Price > 0)
			{
				var amount = _selectedPrice.Price.ToString();
				var currency = GalsaNia.Quatatia.Services.Loca.Get("currency_" + _selectedPrice.Currency.ToString().ToLower());
				message = _offer.IsPersonalOffer ? GalsaNia.Quatatia.Services.Loca.Get("trade_accept_friend_offer_confirm_price",new string[]{"friend",_offer.Username,"amount",amount,"currency",currency}) : Quatatia.Services.Loca.Get("trade_accept_offer_confirm_price",new string[]{"amount",amount,"currency",currency});
			}
			// Offer and Request are swapped because the accepter gives the offer's requested card
			// and receives its offered card, so the popup shows them from that side.
			var config = new NotificationConfig(_type,new NotificationButton[]{new NotificationButton(Quatatia.Services.Loca.Get("alert_button_yes"),OnPopupConfirmation),new NotificationButton(Quatatia.Services.Loca.Get("alert_button_no"), null)},new TradeNotificationData<TTradable>(){
				Title = headline,
				Content = message,
				Offer = _offer.Request,
				Request = _offer.Offer
			});
			Bus.Publish(new ShowPopupMessage(this,config));
		}

		private void onBuy(INotification notification)
		{
			PerformPurchase();
		}

		protected override void PerformPurchase()
		{
			// Sends the offer id, the offered and requested card ids and the slot type. Results
			// and faults go to the base callbacks.
			Service.AcceptTradeOffer(_offer.Id,_offer.Offer.Id,_offer.Request.Id, _slotType,OnPerformPurchaseResult,OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(AcceptTradeOfferResponse response)
		{
			base.OnPerformPurchaseSuccess(response);
		}
	}
}
