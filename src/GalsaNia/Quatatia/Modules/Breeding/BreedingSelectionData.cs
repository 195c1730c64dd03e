namespace GalsaNia.Quatatia.Modules.Breeding
{
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// Data for a selection slot within the breeding centre.
    /// Card slots use the BreedingState as additional information to show icons.
    /// Breeding slots use the properties of this object as information for the player.
    /// </summary>
    public class BreedingSelectionData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BreedingSelectionData"/> class.
        /// </summary>
        /// <param name="card">The card.</param>
        /// <param name="state">The state.</param>
        /// <param name="breedingDuration">Duration of the breeding.</param>
        /// <param name="breedingPrice">The breeding price.</param>
        /// <param name="enclosure">The enclosure.</param>
        public BreedingSelectionData(ICard card, BreedingState state, int breedingDuration, IPrice breedingPrice, GameEntity enclosure)
        {
            // All values are fixed at construction; the properties have private setters.
            Card = card;
            State = state;
            // BreedingDuration is in minutes; the slot view multiplies it by 60 for display.
            BreedingDuration = breedingDuration;
            // BreedingPrice is read by BreedingPriceLabel and must not be null when that label is
            // shown.
            BreedingPrice = breedingPrice;
            // Enclosure is the game entity the breeding would run in.
            Enclosure = enclosure;
        }

        /// <summary>
        /// Gets the card.
        /// </summary>
        /// <value>
        /// The card.
        /// </value>
        public ICard Card { get; private set; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public BreedingState State { get; private set; }

        /// <summary>
        /// Gets the duration of the breeding.
        /// </summary>
        /// <value>
        /// The duration of the breeding.
        /// </value>
        public int BreedingDuration { get; private set; }

        /// <summary>
        /// Gets the breeding price.
        /// </summary>
        /// <value>
        /// The breeding price.
        /// </value>
        public IPrice BreedingPrice { get; private set; }

        /// <summary>
        /// Gets the enclosure.
        /// </summary>
        /// <value>
        /// The enclosure.
        /// </value>
        public GameEntity Enclosure { get; private set; }
    }
}
