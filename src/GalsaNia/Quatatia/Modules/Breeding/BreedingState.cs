namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// Whether an enclosure (or a selected couple) can breed, and if not, why.
    /// </summary>
    public enum BreedingState
    {
        Ok,
        Possible,
        InProgress,
        NoAnimals,
        NotEnoughAnimals,
        NoCouple
    }
}
