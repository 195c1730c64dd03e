/*
 * Purchase flow for one more reveal try: the base request gets the reveal price with quantity 1,
 * OnValidatePriceSuccess shows a confirmation popup with price and currency, and PerformPurchase
 * sends BuyAnotherTry with the base class's result and fault handlers.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
	public class BuyAnotherTryRequest : BasePaymentRequest<BoosterPaymentService, BuyAnotherTryResponse>
	{
		private int _boosterId;
		public BuyAnotherTryRequest(int boosterId, IPrice revealPrice, int slotId, BoosterPaymentService paymentService) 
			: base(revealPrice, 1, paymentService)
		{
			_boosterId = boosterId;
			// SlotId is only stored for callers; this class never sends it to the service.
			SlotId = slotId;
		}
		
		public int SlotId
        {
            get;
            private set;
        }
		protected override void OnValidatePriceSuccess()
		{
			ShowConfirmationPopup(Loca.Get("purchase_booster_try_title"),
					Loca.Get("purchase_booster_try_content", "price", _selectedPrice.Price + string.Empty, "currency",
					         Loca.Get(_selectedPrice.GetCurrencyLocaKey())), "icon_diamond");
		}

		protected override void PerformPurchase()
		{
			Service.BuyAnotherTry(_boosterId, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}
	}
}
