/*
 * Connects card-part trading to backend notifications and to the shared trade manager flow.
 * InitializeSelf registers one handler per trade notification code. Each handler reads card ids
 * and usernames from the notification's JSON params, resolves the cards through the card-part
 * manager, and returns a popup config whose close or button callback refreshes local state. When a
 * notification or slot names no requested card, a VORandomCard of the offered card's rarity takes
 * its place. The overridden base hooks fill trade slots and offers from server JSON and apply the
 * gained and lost cards returned after an offer is accepted or inserted, and only then hand on to
 * the base class.
 */
using GalsaNia.Core;using GalsaNia.Quatatia.Modules.Trade;using GalsaNia.Quatatia.Modules.Cards;using GalsaNia.Quatatia.Modules.Cards.Messages;using GalsaNia.Quatatia.Modules.Cards.Payment;using GalsaNia.Quatatia.Modules.Trade.Messages;using GalsaNia.Quatatia.Modules.Trade.Payment;using GalsaNia.Quatatia.Payment;using GalsaNia.Quatatia.Payment.Messages;using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using Newtonsoft.Json.Linq;
using System;
namespace GalsaNia.Quatatia.Modules.Trade
{
	public class CardPartTradeManager : BaseTradeManager<ICard>
	{
		/// <summary>
		/// Backend notification type codes. InitializeSelf registers one handler per code, so each
		/// incoming notification of that type becomes the matching trade popup.
		/// </summary>
		private const int EN_NOTIFICATION_TYPE_TRADE_CARDS_TRADED = 110;
		private const int EN_NOTIFICATION_TYPE_TRADE_CARD_RETURNED = 111;
		private const int EN_NOTIFICATION_TYPE_TRADE_FRIEND_TRADE = 112;
		private const int EN_NOTIFICATION_TYPE_TRADE_OFFER_DECLINED = 113;
		private const int EN_NOTIFICATION_TYPE_TRADE_OFFER_CANCELED = 114;
		private ICardPartManager _cardPartManager;
		private ICardManager _cardManager;
		private IBackendNotificationManager _notifications;
		private ILocalization _loca;
		private IStatistics _statistics;

		public CardPartTradeManager(TradeService service, IMessageBus bus, TradePaymentService paymentService, IPaymentManager payment,ICardPartManager partManager,ICardManager cardManager,IBackendNotificationManager notifications,ILocalization loca,IStatistics statistics) : base(service, bus, paymentService, payment)
		{
			_cardPartManager = partManager;
			_cardManager = cardManager;
			_notifications = notifications;
			_loca = loca;
			_statistics = statistics;
		}

		protected override void InitializeSelf()
		{
			// Base initialization runs first. The self-initialized flag is set only after all five
			// handlers below are registered.
			base.InitializeSelf();
			// Both cards have already changed hands. lost_card is shown as Offer and gained_card
			// as Request, the friend's name comes from the nested friend object, and closing runs
			// OnCardsTraded.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_CARDS_TRADED, (VOBackendNotification notification) => {
				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[] {
					new NotificationButton(_loca.GetString("alert_button_ok"), null)
				}, new TradeBackendNotificationData<ICard>() {
					Content = _loca.GetString("trade_cards_friend_traded_content", "friend", notification.Params["friend"].Value<string>("username")),
					Title = _loca.GetString("trade_cards_friend_traded_headline"),
					Id = notification.Id,
					Offer = _cardPartManager.GetCard(notification.Params.Value<int>("lost_card")),
					Request = _cardPartManager.GetCard(notification.Params.Value<int>("gained_card")),
					OnClose = OnCardsTraded,
					LeftSubTitle = _loca.GetString("trade_gained_card"),
					RightSubTitle = _loca.GetString("trade_traded_card")
				});
			});

			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_CARD_RETURNED, (VOBackendNotification notification) => {
				var offer = _cardPartManager.GetCard(notification.Params.Value<int>("offer_card"));
				var requestID = notification.Params.Value<int?>("request_card");
				// A missing, null, zero or negative request_card selects a VORandomCard built from
				// the offered card's rarity. For example, a rarity whose ToString is "Epic" yields
				// the key "random_part_epic".
				ICard request = (requestID != null && requestID > 0) ? _cardPartManager.GetCard(requestID.Value) : new VORandomCard("random_part_" + offer.rarity.ToString().ToLower(), offer.rarity);

				return new NotificationConfig(typeof(TradeBackendNotification),new NotificationButton[] { new NotificationButton(_loca.GetString("alert_button_ok"), null) } ,
					new TradeBackendNotificationData<ICard>() { 
						Content = _loca.GetString("trade_offer_expired_advisor_content"),
						Title = _loca.GetString("trade_offer_expired_advisor_headline"),
						Id = notification.Id,
						Offer = offer,
						Request = request,
						OnClose = OnTradeCardReturned,
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline"),
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline")
				});
			});

			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_FRIEND_TRADE, (VOBackendNotification notification) => {
				var offer = _cardPartManager.GetCard(notification.Params.Value<int>("offer_card"));
				ICard request;

				// This follows the same rule as the returned-card handler: only a positive
				// request_card id is looked up, and anything else gives a random placeholder of
				// the offer's rarity.
				if (notification.Params.Value<int?>("request_card") != null && notification.Params.Value<int>("request_card") > 0)
					request = _cardPartManager.GetCard(notification.Params.Value<int>("request_card"));
				else
					request = new VORandomCard("random_part_" + offer.rarity.ToString().ToLower(), offer.rarity);

				// No OnClose is set. The first button opens the trade window through
				// OnGotoTradeClicked and the second only dismisses, so nothing is refreshed.
				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[] { 
						new NotificationButton(_loca.GetString("alert_button_trade_overview"),OnGotoTradeClicked ),
						new NotificationButton(_loca.GetString("alert_button_not_now"), null) 
					}, new TradeBackendNotificationData<ICard>() {
						Content = request is VORandomCard ? _loca.GetString("trade_friend_trade_notification_content_any", "friend", notification.Params["friend"].Value<string>("username"), "offer", offer.Translation) : _loca.GetString("trade_friend_trade_notification_content", "friend", notification.Params["friend"].Value<string>("username"), "offer", offer.Translation, "request", request.Translation),
						Title =  _loca.GetString("trade_friend_trade_notification_headline",  "friend", notification.Params["friend"].Value<string>("username")),
						Id = notification.Id,
						Offer = offer,
						Request = request,
						LeftSubTitle = _loca.GetString("trade_friend_offered_card"),
						RightSubTitle = _loca.GetString("trade_friend_requested_card")
				});
			});

			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_OFFER_DECLINED, (VOBackendNotification notification) =>
			{
				var offer = _cardPartManager.GetCard(notification.Params.Value<int>("offered_card"));
				var requestID = notification.Params.Value<int?>("requested_card");
				// Here only a missing or null requested_card selects the random placeholder. Any
				// present id, zero included, is passed to GetCard.
				ICard request = requestID != null ? _cardPartManager.GetCard(notification.Params.Value<int>("requested_card")) : new VORandomCard("random_part_" + offer.rarity.ToString().ToLower(), offer.rarity);
				// The content names the user only when the username param exists and is not an
				// empty string. Otherwise the generic decline text is used.
				var hasFriend = notification.Params["username"] != null && notification.Params.Value<string>("username") != string.Empty;

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[] { new NotificationButton(_loca.GetString("alert_button_ok"), null) },
					new TradeBackendNotificationData<ICard> {
						Content = hasFriend ? _loca.GetString("trade_declined_friend_offer", "user", notification.Params.Value<string>("username")) : _loca.GetString("trade_declined_offer"),
						Title = _loca.GetString("trade_declined_offer_headline"),
						Id = notification.Id,
						Offer = offer,
						Request = request,
						OnClose = OnTradeDeclined,
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline"),
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline")});
			});

			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_OFFER_CANCELED, (VOBackendNotification notification) =>
			{
				var offer = _cardPartManager.GetCard(notification.Params.Value<int>("offered_card"));
				var requestID = notification.Params.Value<int?>("requested_card");
				// This uses the same requested_card rule as the decline handler. The content
				// always inserts the username with no empty-name fallback, and closing runs
				// OnTradeCanceled.
				ICard request = requestID != null ? _cardPartManager.GetCard(notification.Params.Value<int>("requested_card")) : new VORandomCard("random_part_" + offer.rarity.ToString().ToLower(), offer.rarity);

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[] { new NotificationButton(_loca.GetString("alert_button_ok"), null) },
					new TradeBackendNotificationData<ICard>
					{
						Content = _loca.GetString("trade_canceled_friend_offer", "user", notification.Params.Value<string>("username")),
						Title = _loca.GetString("trade_canceled_offer_headline"),
						Id = notification.Id,
						Offer = offer,
						Request = request,
						OnClose = OnTradeCanceled,
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline"),
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline")
					});
			});
			IsInitializedSelf = true;
		}

		/// <summary>
		/// Button callback for the friend-trade popup. It publishes a Navigate message that shows
		/// TradeWindow with WindowMode.RessourcesUsable.
		/// </summary>
		private void OnGotoTradeClicked(INotification notification)
		{
			_bus.Publish(new Navigate(this,typeof(TradeWindow),NavigateAction.Show,WindowMode.RessourcesUsable,null));
		}

		/// <summary>
		/// Runs after both cards have moved, and refreshes the trade slots, the card-part inventory
		/// and the "trades" statistic.
		/// </summary>
		private void OnCardsTraded(INotification notification)
		{
			RefreshTradeSlots();
			_cardPartManager.RetrieveCardParts();
			_statistics.RefreshStat("trades");
		}

		private void OnTradeCardReturned(INotification notification)
		{
			_cardPartManager.RetrieveCardParts();
		}

		/// <summary>
		/// A declined offer also refreshes the payment balance before card parts and trade slots
		/// are reloaded.
		/// </summary>
		private void OnTradeDeclined(INotification notification)
		{
			_payment.RefreshBalance();
			_cardPartManager.RetrieveCardParts();
			RefreshTradeSlots();
		}

		/// <summary>
		/// Cancellation refreshes only the offer list; neither slots nor card parts are reloaded.
		/// </summary>
		private void OnTradeCanceled(INotification notification)
		{
			RefreshOffers();
		}

        /// <summary>
        /// Slots without an offer_card entry are left unchanged. Otherwise the whole slot JSON is
        /// deserialized into a VOTradeOffer for its plain fields, and Offer and Request are then
        /// replaced by cards resolved from the nested card_id values.
        /// </summary>
        protected override void AppendTradeSlotInfos(JToken data, VOTradeSlot<ICard> slot)
        {
            if (data["offer_card"] != null)
			{
				var of = RemoteServices.Converter.DeserializeObject<VOTradeOffer<ICard>>(data.ToString());
				var cardData = data["offer_card"];
				of.Offer = _cardPartManager.GetCard(cardData.Value<int>("card_id"));

				if (data["request_card"] != null)
				{
					var cardRequestData = data["request_card"];
                    of.Request = _cardPartManager.GetCard(cardRequestData.Value<int>("card_id"));
				}
				else
				{
					// With no request_card in the slot, a placeholder of the offered card's rarity
					// becomes the request.
					of.Request = new VORandomCard("random_part_" + of.Offer.rarity.ToString().ToLower(), of.Offer.rarity);
				}
				slot.Offer = of;
			}
        }

        protected override void RestoreTradeOffer(JToken data)
        {
            // The JSON is read as a VOCard and written into the user's cards through
            // UpdateUserCard.
            _cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data.ToString()));
        }

        /// <summary>
        /// Unlike AppendTradeSlotInfos, this resolves cards through the card manager from the flat
        /// offer_id and request_id fields.
        /// </summary>
        protected override void AppendTradeOfferInfos(JToken data, VOTradeOffer<ICard> offer)
        {
            offer.Offer = _cardManager.GetCard(data.Value<int>("offer_id"));

            // request_id is looked up only when the key exists and its value is non-null.
            // Otherwise a random placeholder of the offered card's rarity is used.
            if (data["request_id"] != null && data.Value<int?>("request_id") != null)
                offer.Request = _cardManager.GetCard(data.Value<int>("request_id"));
            else
                offer.Request = new VORandomCard("random_part_" + offer.Offer.rarity.ToString().ToLower(), offer.Offer.rarity);
        }

        protected override void OnTradeOfferAccepted (PaymentSuccessMessage<AcceptTradeOfferResponse> message)
        {
            var data = message.Response.Data;
            // gained_card is applied only when traded is true, while lost_card is always applied.
            // Both updates run before base.OnTradeOfferAccepted.
            if(data.Value<bool>("traded"))
            {
                _cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["gained_card"].ToString()));
            }

            _cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["lost_card"].ToString()));
            base.OnTradeOfferAccepted(message);
        }

        protected override void OnOfferInserted(PaymentSuccessMessage<InsertTradeOfferResponse> message)
        {
            var data = message.Response.Data;

            // Inserting an offer follows the same pattern: the gained card only when traded is
            // true, the lost card always, then base handling.
            if (data.Value<bool>("traded"))
            {
                _cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["gained_card"].ToString()));
            }

            _cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["lost_card"].ToString()));
            base.OnOfferInserted(message);
        }

        /// <summary>
        /// Returns TradeNotification as the popup type for this manager's trade notifications.
        /// </summary>
        protected override System.Type GetTradeNotificationType()
        {
            return typeof(TradeNotification);
        }
    }
}
