namespace GalsaNia.Quatatia.Modules.Cards
{
    using System;

    /// <summary>
    /// Kind of a card, parsed from the server's type string by CardUtils.ConvertToCardType
    /// ("enclosure_object" becomes Enclosure_Object). Values are flags, so filters combine several
    /// types; None and Unknown both mean "no type" and match every card in a filter.
    /// </summary>
    [Flags]
    public enum CardType
    {
        None = 0,
        Unknown = 0,
        Animal = 1,
        Baby = 2,
        Building = 4,
        Decoration = 8,
        Employee = 16,
        Enclosure = 32,
        Enclosure_Attachment = 64,
        Enclosure_Building = 128,
        Enclosure_Object = 256,
        Fodder = 512,
        Money = 1024,
        Npc = 2048,
        Part = 4096
    }
}
