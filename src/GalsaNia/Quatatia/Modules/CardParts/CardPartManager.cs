/*
 * Tracks the cards that are card parts and handles redeeming them and completing them with premium
 * currency. The constructor teaches the card manager to parse card-part JSON. Initialization
 * subscribes to the service's two calls and requests the user's part counts. The first response
 * builds AllCardParts from the card manager's cards, links each part to its redeem card, and
 * applies the counts. Redeeming goes through a yes/no popup and the server. Completing is handed
 * to the payment manager as a CompleteCardPartsRequest. Progress and results are reported as bus
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.CardParts.DataTransfer;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;

namespace GalsaNia.Quatatia.Modules.CardParts
{
	public class CardPartManager : InitializableService, ICardPartManager
	{
		private CardPartService _service;
		private ICardManager _cardManager;
		private CardPartPaymentService _paymentService;
		private IPaymentManager _paymentManager;

		public CardPartManager(CardPartService service, ICardManager cardManager, CardPartPaymentService paymentService, IPaymentManager payment, IMessageBus bus) : base(bus)
		{
			_service = service;
			_cardManager = cardManager;
			_paymentService = paymentService;
			_paymentManager = payment;
			// Card JSON with a non-null redeem_card_id is parsed as CardPartInfo; any other card
			// gets null here, so it is not treated as a part.
			_cardManager.RegisterCardInfoHandler(
				data => {
					int? redeem_card_id = data.Value<int?>("redeem_card_id");
					if (redeem_card_id != null) {
						return CardPartInfo.FromJToken(data);
					} else {
						return null;
					}
				}
			);
		}

		public override InitPriority Priority { get { return InitPriority.Save; } }
		/// <summary>
		/// Null until the first getCardParts response, so GetCard and GetUserCardParts need that
		/// response first.
		/// </summary>
		public List<ICard> AllCardParts { get; private set; }

		protected override void InitializeSelf()
		{
			// Handlers are attached before the request is sent so the response cannot arrive
			// unheard; DeInitializeSelf detaches the same four.
			_service.getCardParts.OnComplete += getCardParts_OnComplete;
			_service.getCardParts.OnError += onError;

			_service.redeemParts.OnComplete += redeemParts_OnComplete;
			_service.redeemParts.OnError += onError;

			RetrieveCardParts();
		}

		protected override void DeInitializeSelf()
		{
			_service.getCardParts.OnComplete -= getCardParts_OnComplete;
			_service.getCardParts.OnError -= onError;

			_service.redeemParts.OnComplete -= redeemParts_OnComplete;
			_service.redeemParts.OnError -= onError;

			AllCardParts = null;
		}

		public void RetrieveCardParts()
		{
			_service.GetCardParts();
		}

		public void RedeemCard(int cardId)
		{
			// Only "yes" leads to the server call; "no" and closing the popup do nothing. The
			// popup shows the redeem card and passes the part card along in its data.
			ICard card = _cardManager.GetCard(cardId);
			NotificationConfig config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
				new NotificationButton(Services.Loca.Get("alert_button_yes"), OnRedeemConfirmed),
				new NotificationButton(Services.Loca.Get("alert_button_no"), h => { }),
			}, new RedeemCardNotificationData() {
				OnClose = OnRedeemCanceled,
				Title = Services.Loca.Get("trade_popup_redeem_parts_title"),
				Content = Services.Loca.Get("trade_popup_redeem_parts_text", new string[]{ "amount", card.GetCardInfo<CardPartInfo>().parts.ToString() }),
				Card = card.GetCardInfo<CardPartInfo>().RedeemCard, 
				PartCard = card
			});
			_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
		}

		private void OnRedeemConfirmed(INotification notification)
		{
			if (((RedeemCardNotificationData)notification.GetData()).PartCard != null) {
				// Shows the waiting indicator tagged REDEEM; redeemParts_OnComplete hides it
				// again.
				_bus.Publish<ToggleWaitingForResponseMessage>(new ToggleWaitingForResponseMessage(this, true, ToggleWaitingForResponseMessage.REDEEM));
				_service.RedeemParts(((RedeemCardNotificationData)notification.GetData()).PartCard.Id);
			}
		}

		private void OnRedeemCanceled(INotification notification)
		{
		}


		public void CompleteCard(ICard card)
		{
			CardPartInfo cardPartInfo = card.GetCardInfo<CardPartInfo>();
			// The premium cost scales with the missing parts and is rounded up. For example, sell
			// price 1000, 10 parts and 4 owned give 1000 × 6 / 250 = 24; sell price 100, 5 parts
			// and 3 owned give 0.8, which becomes 1.
			IPrice price = new VOPrice(0, (int)UnityEngine.Mathf.Ceil(card.Price.SellPrice * (cardPartInfo.parts - card.Count) / 250f), Currency.Premium, 0, 0);
			var req = new CompleteCardPartsRequest(card, price, _paymentService);
			_paymentManager.ExecuteRequest(req);
		}

		public ICard GetCard(int cardId)
		{
			// Returns null when no card part has that id.
			ICard card = AllCardParts.Find(c => c.Id == cardId);
			return card;
		}
		
		public IEnumerable<ICard> GetUserCardParts()
		{
			// Only parts the user owns at least one of.
			return AllCardParts.Where(each => each.Count > 0);
		}

		private void onError(WebError error)
		{
			Logger.Log(error);
			// Marks the service initialized even on failure, so startup continues without card
			// parts. Both calls share this handler, so a failed fetch also publishes
			// CardPartPurchaseFailedMessage.
			IsInitializedSelf = true;
			_bus.Publish(new CardPartPurchaseFailedMessage(this));
			_bus.Publish<ToggleWaitingForResponseMessage>(new ToggleWaitingForResponseMessage(this, false));
		}

		#region result handling
		private void getCardParts_OnComplete(GetCardPartsResponse response)
		{
			// at the beginning, get all card parts from the current card collection and map them with their server representation.
			// here after personalizing cards (adding infos from the server to them), card parts are no longer distinguishable from full cards.
			if (AllCardParts == null) {
				// Built only once; later responses reuse the same card objects.
				AllCardParts = _cardManager.GetCards().Where(each => each.HasCardInfo<CardPartInfo>()).ToList();
			}

			// first of all persist card redeem card relations
			foreach (CardPartInfo each in AllCardParts.Select(each => each.GetCardInfo<CardPartInfo>())) {
				// Redeem links are resolved again on every response.
				each.RedeemCard = _cardManager.GetCard(each.redeem_card_id);
			}

			// now update the cards.
			foreach (UserHasCardData vo in response) {
				// Every id in the response must belong to AllCardParts, since GetCard's result is
				// used without a null check.
				ICard card = GetCard(vo.id);
				card.UpdateUserHasCardInfos(vo);
			}
			IsInitializedSelf = true;
			_bus.Publish(new CardPartsRetrievedMessage(this));
		}

		private void redeemParts_OnComplete(RedeemPartsResponse response)
		{
			if (response.Success) {
				_cardManager.AddCardFromServer(response.NewCard);
				ICard card = GetCard(response.PartCardId);
				// Sets Count to the server's new part count through the public setter of the Count
				// property on the card's runtime type.
				card.GetType().GetProperty("Count").GetSetMethod().Invoke(card, new object[] { response.NewPartCount });
				_bus.Publish(new CardRedeemedMessage(this, card));
			}
			// The waiting indicator is hidden whether or not the redeem succeeded.
			_bus.Publish<ToggleWaitingForResponseMessage>(new ToggleWaitingForResponseMessage(this, false));
		}
		#endregion
	}
}
