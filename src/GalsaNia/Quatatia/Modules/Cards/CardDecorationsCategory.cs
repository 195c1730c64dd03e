namespace GalsaNia.Quatatia.Modules.Cards
{
    using System;

    /// <summary>
    /// Category bits of decoration cards; the values are chosen in the Unity inspector.
    /// </summary>
    [Flags]
    public enum CardDecorationsCategory
    {
    }
}
