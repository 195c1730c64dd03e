/*
 * Purchase flow for one booster: the chosen price goes to the base request with quantity 1, the
 * confirmation popup shows the localized quality and the given icon, and PerformPurchase sends the
 * quality.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Booster.Payment
{
	public class BuyBoosterRequest : BasePaymentRequest<BoosterPaymentService, BuyBoosterResponse>
	{
		
		#region fields
        
		
		private BoosterQuality _quality;
		
		private string _icon;
		
		#endregion
		
		#region constructor
		
        public BuyBoosterRequest(VOBoosterPrice price, BoosterPaymentService paymentService, string icon) 
			: base(price, 1, paymentService)
        {
        	// Only the quality is kept from the price, since BuyBooster sends it as an integer.
        	_quality = price.Quality;
			_icon = icon;
        }
		#endregion

		#region methods
		
		protected override void OnValidatePriceSuccess()
		{
			// The loca key uses the numeric enum value, e.g. quality 2 gives booster_quality_2.
			var boosterQuality = Loca.Get("booster_quality_" + (int) _quality);
			ShowConfirmationPopup(Loca.Get("purchase_booster_title", "quality", boosterQuality),
			                      Loca.Get("purchase_booster_content", "quality", boosterQuality), _icon);
		}

		protected override void PerformPurchase()
		{
			Service.BuyBooster((int)_quality, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}
		#endregion
	}
}
