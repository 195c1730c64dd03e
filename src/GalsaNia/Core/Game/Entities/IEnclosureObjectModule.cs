namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module of an entity that can stand in an enclosure; the enclosure sets itself here.
    /// </summary>
    public interface IEnclosureObjectModule
    {
        GameEntity EnclosureEntity { get; set; }
    }
}
