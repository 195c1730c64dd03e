namespace GalsaNia.Quatatia.Modules.Booster
{
    using System.Collections.Generic;
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// State of the booster pack being opened: its cards, the card list, and how many reveals and
    /// cards are left.
    /// </summary>
    public interface IBoosterGameData
    {
        int BoosterId { get; set; }

        List<VOBoosterCard> Cards { get; }

        List<VOBoosterListEntry> Names { get; }

        int RevealsLeft { get; set; }

        int CardsLeft { get; set; }

        VOPrice RevealPrice { get; set; }
    }
}
