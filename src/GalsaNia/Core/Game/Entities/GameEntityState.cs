/*
 * Values of GameEntity.CurrentState, which GameEntity stores without acting on them.
 */
namespace GalsaNia.Core.Game.Entities
{
    public enum GameEntityState
    {
        ALIVE,
        IDLE,
        UPDATEABLE,
        Moving,
        Placed,
        Selected
    }
}
