/*
 * Exposes only whether an entity is flipped; SpatialModule implements it.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public interface ISpatialModule
    {
        bool Flipped { get; }
    }
}
