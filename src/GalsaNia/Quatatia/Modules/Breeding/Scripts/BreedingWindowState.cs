namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    /// <summary>
    /// The breeding window shows either the slot overview or the card selection.
    /// </summary>
    public enum BreedingWindowState
    {
        Overview,
        CardSelection
    }
}
