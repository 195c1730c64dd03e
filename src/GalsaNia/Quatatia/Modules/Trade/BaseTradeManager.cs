/*
 * Base for trading one tradable type: it fetches trade slots and offers from the remote trade
 * service, keeps them as lists and announces each change on the message bus. Inserting and
 * accepting offers go through the payment manager as paid requests, and their success messages are
 * republished as trade messages. Cancel and decline first show a yes/no popup and send the request
 * only on yes. Subclasses supply the notification type and fill in the type-specific parts of
 * slots, offers and cancelled offers from the raw JSON.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public abstract class BaseTradeManager<TTradable> : InitializableService, ITradeManager<TTradable> where TTradable : ITradable
	{
		private TradeService _service;

		private List<VOTradeSlot<TTradable>> _tradeSlots;

		private TradePaymentService _paymentService;

		protected IPaymentManager _payment;

		private List<VOTradeOffer<TTradable>> _offers;

		/// <summary>
		/// Shared by decline and cancel: holds the id of the offer last asked about, which the yes
		/// handler sends, so a second request made before answering replaces the first id.
		/// </summary>
		private int _offerId;

		public override InitPriority Priority
		{
			get
			{
				return InitPriority.Initial;
			}
		}

		/// <summary>
		/// Null until the first slot response arrives; each response replaces the whole list.
		/// </summary>
		public IEnumerable<VOTradeSlot<TTradable>> TradeSlots
		{
			get
			{
				return _tradeSlots;
			}
		}

		/// <summary>
		/// Null until the first offers response arrives; each response replaces the whole list.
		/// </summary>
		public IEnumerable<VOTradeOffer<TTradable>> Offers
		{
			get
			{
				return _offers;
			}
		}

		public BaseTradeManager(TradeService service, IMessageBus bus, TradePaymentService paymentService, IPaymentManager payment) :
			base(bus)
		{
			_service = service;
			_paymentService = paymentService;
			_payment = payment;
		}

		protected override void InitializeSelf()
		{
			_service.getTradeSlots.OnComplete += getTradeSlotsOnComplete;
			_service.cancelOffer.OnComplete += cancelOffer_OnComplete;
			_service.getOffers.OnComplete += getOffers_OnComplete;
			_service.getInsertPrice.OnComplete += getInsertPrice_OnComplete;
			_service.declineOffer.OnComplete += declineOffer_OnComplete;

			// The bus subscriptions are handed to AddSubscribtionForCleanup, while the service
			// handlers are removed explicitly in DeInitializeSelf.
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(OnTradeOfferAccepted));
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<InsertTradeOfferResponse>>(OnOfferInserted));
		}

		protected override void DeInitializeSelf()
		{
			_service.getTradeSlots.OnComplete -= getTradeSlotsOnComplete;
			_service.cancelOffer.OnComplete -= cancelOffer_OnComplete;
			_service.getOffers.OnComplete -= getOffers_OnComplete;
			_service.getInsertPrice.OnComplete -= getInsertPrice_OnComplete;
			_service.declineOffer.OnComplete -= declineOffer_OnComplete;
		}

		public void RefreshTradeSlots()
		{
			// The result arrives asynchronously in getTradeSlotsOnComplete.
			_service.GetTradeSlots();
		}

		public void RefreshOffers()
		{
			_service.GetOffers();
		}

		public void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, IFriend friend)
		{
			// The request carries the payment service and the subclass notification type; success
			// comes back as a PaymentSuccessMessage handled in OnOfferInserted.
			InsertTradeOfferRequest<TTradable> req = new InsertTradeOfferRequest<TTradable>(insertPrice, offer, request, slotType, randomTrade, friend, _paymentService,
																							 GetTradeNotificationType());
			_payment.ExecuteRequest(req);
		}

		public void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType)
		{
			AcceptTradeOfferRequest<TTradable> req = new AcceptTradeOfferRequest<TTradable>(offer, insertPrice, slotType, _paymentService, GetTradeNotificationType());
			_payment.ExecuteRequest(req);
		}

		public void DeclineOffer(VOTradeOffer<TTradable> offer)
		{
			_offerId = offer.Id;

			// The no button has no callback, so answering no leaves the offer untouched.
			NotificationConfig notificationConfig = new NotificationConfig(
				typeof(StandardNotification),
				new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_yes"), OnDeclineConfirmed), new NotificationButton(Loca.Get("alert_button_no"), null) },
				new StandardNotificationData {
					Title = Loca.Get("trade_decline_offer_confirm_headline"),
					Content = Loca.Get("trade_decline_offer_confirm"),
					Icon = "error"
				}
			);

			_bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		private void OnDeclineConfirmed(INotification notification)
		{
			// Uses the id stored when the popup was opened.
			_service.DeclineOffer(_offerId);
		}

		public void GetInsertPrice()
		{
			_service.GetInserPrice();
		}

		public void CancelOffer(int offerId)
		{
			_offerId = offerId;

			NotificationConfig notificationConfig = new NotificationConfig(
				typeof(StandardNotification),
				new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_yes"), onCancelConfirmed), new NotificationButton(Loca.Get("alert_button_no"), null) },
				new StandardNotificationData {
					Title = Loca.Get("trade_cancel_offer_confirm_headline"),
					Content = Loca.Get("trade_cancel_offer_confirm_text"),
					Icon = "error"
				}
			);

			_bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		private void onCancelConfirmed(INotification notification)
		{
			_service.CancelOffer(_offerId);
		}

		private void getTradeSlotsOnComplete(JToken response)
		{
			_tradeSlots = new List<VOTradeSlot<TTradable>>();

			foreach(JToken token in response)
			{
				// Each slot is deserialized from its compact JSON text, and the subclass then adds
				// type-specific data from the same token.
				VOTradeSlot<TTradable> tradeSlot = Converter.DeserializeObject<VOTradeSlot<TTradable>>(token.ToString(Formatting.None));

				AppendTradeSlotInfos(token, tradeSlot);

				if(tradeSlot.Offer != null)
				{
					// The offer id is taken from the slot's trade_offer_id field.
					tradeSlot.Offer.Id = token.Value<int>("trade_offer_id");
				}

				_tradeSlots.Add(tradeSlot);
			}

			_bus.Publish(new TradeSlotsChangedMessage(this));
		}

		private void cancelOffer_OnComplete(JToken response)
		{
			// Only a response with success true restores the offer in the subclass and announces
			// the cancellation; otherwise nothing happens.
			if(response.Value<bool>("success"))
			{
				RestoreTradeOffer(response);
				_bus.Publish(new TradeOfferCanceledMessage(this));
			}
		}

		private void getOffers_OnComplete(JToken data)
		{
			_offers = new List<VOTradeOffer<TTradable>>();

			foreach(JToken token in data)
			{
				VOTradeOffer<TTradable> offer = Converter.DeserializeObject<VOTradeOffer<TTradable>>(token.ToString(Formatting.None));

				AppendTradeOfferInfos(token, offer);

				_offers.Add(offer);
			}

			_bus.Publish(new TradeOffersChangedMessage(this));
		}

		private void getInsertPrice_OnComplete(GetInserPriceResponse response)
		{
			// Forwards the identifier and price unchanged.
			_bus.Publish(new InsertPriceReceivedMessage(this, response.Identifier, response.Price));
		}

		/// <summary>
		/// Virtual so subclasses can react to a paid acceptance; the base only announces it.
		/// </summary>
		protected virtual void OnTradeOfferAccepted(PaymentSuccessMessage<AcceptTradeOfferResponse> message)
		{
			_bus.Publish(new TradeOfferAcceptedMessage(this));
		}

		protected virtual void OnOfferInserted(PaymentSuccessMessage<InsertTradeOfferResponse> message)
		{
			_bus.Publish(new TradeOfferInserted(this));
		}

		private void declineOffer_OnComplete(JToken response)
		{
			// Announced for each completed decline without inspecting the response.
			_bus.Publish(new TradeOfferDeclinedMessage(this));
		}

		/// <summary>
		/// Subclass hooks: the notification type passed with paid requests, and the parsing of
		/// type-specific JSON into slots, offers and cancelled offers.
		/// </summary>
		protected abstract Type GetTradeNotificationType();
		protected abstract void AppendTradeSlotInfos(JToken data, VOTradeSlot<TTradable> slot);
		protected abstract void RestoreTradeOffer(JToken data);
		protected abstract void AppendTradeOfferInfos(JToken data, VOTradeOffer<TTradable> offer);
	}
}
