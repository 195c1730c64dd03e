/*
 * Payment request that completes a card's missing parts for a premium price computed by
 * CardPartManager. Its overrides hook into BasePaymentRequest. A validated price leads to a
 * confirmation popup showing the redeem card. The purchase sends the card id to the payment
 * service while the waiting indicator is shown. Success applies the server's new count, and
 * failures publish CardPartPurchaseFailedMessage before the base handling runs.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.CardParts.Payment
{
	public class CompleteCardPartsRequest : BasePaymentRequest<CardPartPaymentService, CompleteCardPartsResponse>
	{
		/// <summary>
		/// The completion price is passed on to the base request together with the fixed value 1.
		/// </summary>
		public CompleteCardPartsRequest(ICard card, IPrice completePrice, CardPartPaymentService paymentService) : base(completePrice, 1, paymentService)
		{
			Card = card;
		}

		public ICard Card { get; set; }

		protected override void OnValidatePriceSuccess()
		{
			// The popup shows the full card the parts lead to, not the part card itself.
			ShowConfirmationPopup(Loca.Get("purchase_complete_card_parts_title"), Loca.Get("purchase_complete_card_parts_content"), Card.GetCardInfo<Quatatia.CardParts.CardPartInfo>().RedeemCard, OnPopupClosed);
		}

		protected override void PerformPurchase()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ToggleWaitingForResponseMessage(this, true, ToggleWaitingForResponseMessage.COMPLETE));
			// Results come back through the base request's result and fault handlers.
			Service.CompleteCardParts(Card.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(CompleteCardPartsResponse response)
		{
			// Base handling runs first; then the count is taken from the "new_count" field of the
			// response data and the card is handed back to the card manager.
			base.OnPerformPurchaseSuccess(response);
			Card.Count = response.Data.Value<int>("new_count");
			ServiceLocator.Instance.GetService<ICardManager>().AddCardFromServer(Card);
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ToggleWaitingForResponseMessage(this, false));
		}

		private void OnPopupClosed(INotification not)
		{
		}

		protected override void OnFail(PaymentFailure paymentFailure, string detail)
		{
			// Parts listeners are notified before the base failure handling runs.
			NotifyParts();
			base.OnFail(paymentFailure, detail);
		}

		protected override void OnPopupCancel(INotification notification)
		{
			base.OnPopupCancel(notification);
		}

		protected override void OnPerformPurchaseFault(WebError error)
		{
			NotifyParts();
			base.OnPerformPurchaseFault(error);
		}

		private void NotifyParts()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new CardPartPurchaseFailedMessage(this));
		}
	}
}
