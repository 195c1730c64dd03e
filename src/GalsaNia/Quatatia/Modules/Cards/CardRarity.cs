namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Rarity of a card, parsed from the server's string ignoring case.
    /// </summary>
    public enum CardRarity
    {
        Common,
        Uncommon,
        Rare,
        Unique
    }
}
