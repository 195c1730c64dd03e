/*
 * Unlocks one card for a given price. The amount is fixed at 1, a validated price opens a
 * confirmation popup, and the purchase calls CardPaymentService.UnlockCard with only the card.
 */
namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
	using GalsaNia.Quatatia.Payment;
	using GalsaNia.Quatatia.Payment.Requests;
	using GalsaNia.Quatatia.Services;

	public class UnlockCardRequest : BasePaymentRequest<CardPaymentService, UnlockCardResponse>
	{
		private ICard _card;
		
		public UnlockCardRequest(ICard card, IPrice price, CardPaymentService paymentService)
			: base(price, 1, paymentService)
		{
			this._card = card;
		}
		
		protected override void OnValidatePriceSuccess()
		{
			// The content text fills "level" with the selected price's MinLevel as a string and
			// "item" with the card's translation.
			this.ShowConfirmationPopup(Loca.Get("purchase_unlock_item_title"),
			                           Loca.Get("purchase_unlock_item_content", "level", this._selectedPrice.MinLevel + string.Empty, "item", this._card.Translation),
			                           this._card);    
		}

		protected override void PerformPurchase()
		{
			this.Service.UnlockCard(this._card, this.OnPerformPurchaseResult, this.OnPerformPurchaseFault);
		}
	}
}
