using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// Entity modules implementing this are told when their entity joins or leaves an entity manager.
    /// </summary>
    public interface IGameEntityManagerListener
    {
        void OnNewEntityManager(IEntityManager oldValue);
    }
}
