namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Habitat bits of ICard.category (an int bit mask); Unknown (0) means no category.
    /// </summary>
    public static class CardCategory
    {
        public const int Unknown = 0;
        public const int Grass = 1;
        public const int Forest = 2;
        public const int Rocks = 4;
        public const int Desert = 8;
        public const int Ocean = 16;
        public const int Jungle = 32;
        public const int Ice = 64;
    }
}
