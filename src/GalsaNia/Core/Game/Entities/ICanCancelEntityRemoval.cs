/*
 * A module that can veto removing its own entity; EntityRemovalCancelResult.Empty allows removal.
 */
namespace GalsaNia.Core.Game.Entities
{
    public interface ICanCancelEntityRemoval
    {
        EntityRemovalCancelResult GetCancelResult();
    }
}
