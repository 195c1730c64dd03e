namespace GalsaNia.Quatatia.Modules.Cards
{
    using System;

    /// <summary>
    /// Category bits of animal and enclosure cards, on the same bits as CardCategory
    /// (Jungle = forest, Sand = desert, Shoreside = ocean, Cave = ice).
    /// </summary>
    [Flags]
    public enum CardAnimalsEnclosuresCategory
    {
        Grass = 1,
        Jungle = 2,
        Volcano = 4,
        Sand = 8,
        Shoreside = 16,
        Misc = 32,
        Cave = 64
    }
}
