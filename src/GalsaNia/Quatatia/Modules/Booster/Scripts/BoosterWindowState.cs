namespace GalsaNia.Quatatia.Modules.Booster.Scripts
{
    /// <summary>
    /// What the booster window shows: the start page, the quality selection or an opened pack.
    /// </summary>
    public enum BoosterWindowState
    {
        Default,
        Selection,
        Game
    }
}
