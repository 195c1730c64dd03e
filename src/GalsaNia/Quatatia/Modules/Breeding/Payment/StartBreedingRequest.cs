/*
 * Payment request that starts a breeding of an animal card in a slot of an enclosure. The
 * constructor stores its inputs and reads the enclosure's instance id. After price validation, a
 * popup shows the animal and its breeding chance. The purchase sends the slot id and the enclosure
 * id to Breed. Success and fault go through the base request's callbacks, with no extra local
 * update.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
    /// <summary>
    /// Request used for starting a new breeding.
    /// </summary>
    public class StartBreedingRequest : BasePaymentRequest<BreedingPaymentService, StartBreedingResponse>
    {
        /// <summary>
        /// Read once in the constructor, so a later change to the enclosure's data provider is not
        /// seen by this request.
        /// </summary>
        private int _enclosureInstanceId = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalsaNia.Quatatia.Modules.Breeding.Payment.StartBreedingRequest"/> class.
        /// </summary>
        /// <param name="paymentService">Payment service used for performing the purchase.</param>
        public StartBreedingRequest(VOBreedingSlot slot, ICard animalCard, GameEntity enclosure, IPrice breedPrice, BreedingPaymentService paymentService) : base(breedPrice, 1, paymentService)
        {
            Slot = slot;
            AnimalCard = animalCard;
            Enclosure = enclosure;

            // The enclosure must not be null and must have an EnclosureDataProvider module, or
            // construction throws.
            _enclosureInstanceId = enclosure.GetModule<EnclosureDataProvider>().Id;
        }

        public VOBreedingSlot Slot { get; private set; }

        public ICard AnimalCard { get; private set; }

        public GameEntity Enclosure { get; private set; }

        protected override void OnValidatePriceSuccess()
        {
            // The chance comes from the card's BreedingCardInfo, not from the slot's BreedingProb.
            // For example, a card value of 20 is shown as "20%" and marked as a breeding-chance
            // value.
            ShowConfirmationPopup(Loca.Get("purchase_breed_title"), Loca.Get("purchase_breed_content", "animal", AnimalCard.Translation), 
                                  AnimalCard,
                                  new List<PopupDisplayData>() { new PopupDisplayData() { Value = AnimalCard.GetCardInfo<BreedingCardInfo>().BreedingProb + "%", ValueType = PopupDisplayData.ValueTypes.BreedingChance } }
                                  );
        }

        protected override void PerformPurchase()
        {
            // The slot id and enclosure id are sent in this order to match the Breed parameters.
            Service.Breed(Slot.Id, _enclosureInstanceId, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
