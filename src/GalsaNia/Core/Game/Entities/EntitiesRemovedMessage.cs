using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Published by an entity manager after entities were removed.
    /// </summary>
    public class EntitiesRemovedMessage : MessageBase
    {
        public EntitiesRemovedMessage(object sender, IEnumerable<GameEntity> entities) : base(sender)
        {
            Entities = entities;
        }

        public IEnumerable<GameEntity> Entities { get; private set; }
    }
}
