namespace GalsaNia.Quatatia.Modules.Cards
{
    using System;

    /// <summary>
    /// Category bits of building (facility) cards; the values are chosen in the Unity inspector.
    /// </summary>
    [Flags]
    public enum CardFacilitiesCategory
    {
    }
}
