namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// The spatial module of walking agents: only a position, no footprint of its own, so agents
    /// never occupy cells.
    /// </summary>
    public class SimpleSpatialModule : SpatialModule
    {
        public SimpleSpatialModule(GameEntity entity) : base(entity)
        {
        }
    }
}
