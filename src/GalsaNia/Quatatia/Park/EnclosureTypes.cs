using System;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Bits of the enclosure_types mask of enclosures and animals; the same bits as the card
    /// categories (tasks and triggers AND the mask with a card category).
    /// </summary>
    [Flags]
    public enum EnclosureTypes : uint
    {
        Grass = 1,
        Forest = 2,
        Volcano = 4,
        Desert = 8,
        Pond = 16,
        Roofed = 32,
        Cold = 64
    }
}
