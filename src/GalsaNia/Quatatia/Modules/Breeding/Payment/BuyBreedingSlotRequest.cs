/*
 * Payment request that unlocks a locked breeding slot. The slot's own price is validated first,
 * then a popup shows the price and currency. After confirmation it calls BuySlot with the slot id,
 * and on success it clears the slot's Locked flag so BreedingSlotViewModel can show it as empty.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Buy breeding slot request.
    /// </summary>
    public class BuyBreedingSlotRequest : BasePaymentRequest<BreedingPaymentService, BuyBreedingSlotResponse>
    {
        /// <summary>
        /// The slot must not be null, because its SlotPrice is read in the base call. The quantity
        /// is always one.
        /// </summary>
        public BuyBreedingSlotRequest(VOBreedingSlot slot, BreedingPaymentService paymentService) : base(slot.SlotPrice, 1, paymentService)
        {
            this.Slot = slot;
        }

        public VOBreedingSlot Slot
        {
            get;
            private set;
        }

        protected override void OnValidatePriceSuccess()
        {
            // _selectedPrice comes from the base request. Its amount fills the price placeholder
            // as text, and its currency key is localized for the currency placeholder.
            ShowConfirmationPopup(Loca.Get("purchase_breeding_slot_title"), Loca.Get("purchase_breeding_slot_content", "price", _selectedPrice.Price + string.Empty, "currency", Loca.Get(_selectedPrice.GetCurrencyLocaKey())), "icon_diamond");
        }

        protected override void PerformPurchase()
        {
            Service.BuySlot(Slot.Id, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }

        /// <summary>
        /// Response message received from performing the purchase.
        /// </summary>
        /// <param name="response">Response received.</param>
        protected override void OnPerformPurchaseSuccess(BuyBreedingSlotResponse response)
        {
            // Update slot data
            base.OnPerformPurchaseSuccess(response);

            // This changes only the local value object. A BreedingSlotViewModel that shows this
            // slot redraws only when its Slot is assigned again.
            Slot.Locked = false;

        }


    }
}
