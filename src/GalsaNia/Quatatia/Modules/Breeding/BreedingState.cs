namespace GalsaNia.Quatatia.Modules.Breeding
{
    /// <summary>
    /// Whether an enclosure (or a selected couple) can breed, and if not, why.
    /// </summary>
    public enum BreedingState
    {
        Ok,
        // the module answers Possible and the window checks Ok: one state under both names
        Possible = Ok,
        InProgress,
        NoAnimals,
        NotEnoughAnimals,
        NoCouple
    }
}
