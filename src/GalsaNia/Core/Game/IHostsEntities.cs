using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A module of an entity that other entities can be placed into (an enclosure).
    /// </summary>
    public interface IHostsEntities
    {
        GameEntity Owner { get; }
        bool CanHost(GameEntity entity);
        bool HasActualSpaceFor(GameEntity entity);
        bool CanHostType(GameEntity entity);
        bool ShowRedArrowFor(GameEntity entity);
    }
}
