using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Something about an entity changed that its visuals show.
    /// </summary>
    public class EntityStateChangedMessage : MessageBase
    {
        public EntityStateChangedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
