using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Service responsible for breeding-related payment calls.
    /// </summary>
    public class BreedingPaymentService : BaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GalsaNia.Quatatia.Modules.Breeding.Payment.BreedingPaymentService"/> class.
        /// </summary>
        /// <param name="remoting">Remoting.</param>
        public BreedingPaymentService (IRemoteServices remoting) : base (remoting, "Payment")
        {
        }

        /// <summary>
        /// Starts breeding of the specified slot.
        /// </summary>
        /// <param name="breedingSlotId">Breeding slot identifier.</param>
        /// <param name="resultCallback">Callback to execute when result is received.</param>
        /// <param name="errorCallback">Callback to execute when an error occurs.</param>
        public void Breed(int breedingSlotId, int enclosureInstanceId, Action<StartBreedingResponse> resultCallback, Action<WebError> errorCallback)
        {
            // The remote method name and argument order, slot then enclosure, must match what the
            // backend expects.
            var request = new UpJsonCall<StartBreedingResponse>(this, "breed");
            request.Call(resultCallback, errorCallback, breedingSlotId, enclosureInstanceId);
        }

        /// <summary>
        /// Purchases a breeding fodder.
        /// </summary>
        /// <param name="breedingId">Breeding identifier.</param>
        /// <param name="resultCallback">Callback to execute when result is received.</param>
        /// <param name="errorCallback">Callback to execute when an error occurs.</param>
        public void BuyFodder(int breedingId, Action<BuyBreedingFodderResponse> resultCallback, Action<WebError> errorCallback)
        {
            // Sent with the breeding id, not the slot id.
            var request = new UpJsonCall<BuyBreedingFodderResponse>(this, "buyBreedingFodder");
            request.Call(resultCallback, errorCallback, breedingId);
        }

        /// <summary>
        /// Buys a breeding slot.
        /// </summary>
        /// <param name="breedingSlotId">Breeding slot identifier.</param>
        /// <param name="resultCallback">Callback to execute when result is received.</param>
        /// <param name="errorCallback">Callback to execute when an error occurs.</param>
        public void BuySlot(int breedingSlotId, Action<BuyBreedingSlotResponse> resultCallback, Action<WebError> errorCallback)
        {
            var request = new UpJsonCall<BuyBreedingSlotResponse>(this, "buyBreedingSlot");
            request.Call(resultCallback, errorCallback, breedingSlotId);
        }
    }
}
