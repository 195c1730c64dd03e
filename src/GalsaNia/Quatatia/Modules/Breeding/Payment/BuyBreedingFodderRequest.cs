/*
 * Payment request for buying fodder for a running breeding. After the base request validates the
 * fodder price, it shows a confirmation popup; it then calls BuyFodder with the breeding id; on
 * success, it marks the breeding as having fodder.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Buy breeding fodder request.
    /// </summary>
    public class BuyBreedingFodderRequest : BasePaymentRequest<BreedingPaymentService, BuyBreedingFodderResponse>
    {

        /// <summary>
        /// Always one unit at the given fodder price.
        /// </summary>
        public BuyBreedingFodderRequest(VOBreeding breeding, IPrice fodderPrice, BreedingPaymentService paymentService)
            : base(fodderPrice, 1, paymentService)
        {
            Breeding = breeding;
        }

        public VOBreeding Breeding { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            ShowConfirmationPopup(Loca.Get("purchase_breeding_fodder_title"), Loca.Get("purchase_breeding_fodder_content"), "breeding_fodder");
        }

        protected override void PerformPurchase()
        {
            // Sends the breeding id. The base class handles the result and fault callbacks.
            Service.BuyFodder(Breeding.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        /// <summary>
        /// Response received from performing the purchase.
        /// </summary>
        /// <param name="response">Response.</param>
        protected override void OnPerformPurchaseSuccess(BuyBreedingFodderResponse response)
        {
            // Update the current breeding value object
            base.OnPerformPurchaseSuccess(response);

            // Set only after the base success handling has run. BreedingSelection reads this flag
            // to show the check icon and to disable the fodder button.
            Breeding.Fodder = true;

        }
    }
}
