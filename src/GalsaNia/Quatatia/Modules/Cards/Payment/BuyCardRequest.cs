/*
 * Buys an amount of one card. The base class receives the card's price and the amount, and
 * PerformPurchase passes the card, that amount, and the base result and fault handlers to
 * CardPaymentService.BuyCard.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
	using GalsaNia.Quatatia.Payment.Requests;

	public class BuyCardRequest : BasePaymentRequest<CardPaymentService, BuyCardResponse>
	{
		private ICard _card;

		public BuyCardRequest(ICard card, int amount, CardPaymentService paymentService)
			: base(card.Price, amount, paymentService)
		{
			this._card = card;
		}

		protected override void PerformPurchase()
		{
			this.Service.BuyCard(this._card, this._amount, this.OnPerformPurchaseResult, this.OnPerformPurchaseFault);
		}
	}
}
