namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module of an entity inside an enclosure that can veto removing the enclosure.
    /// </summary>
    public interface ICanCancelEnclosureRemoval
    {
        EntityRemovalCancelResult GetCancelResultOfEnclosure();
    }
}
