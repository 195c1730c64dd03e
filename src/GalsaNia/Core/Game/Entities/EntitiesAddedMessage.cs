using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Published by an entity manager after entities were added; Layer is the renderer layer the
    /// batch was added for.
    /// </summary>
    public class EntitiesAddedMessage : MessageBase
    {
        public EntitiesAddedMessage(object sender, IEnumerable<GameEntity> entities, string layer) : base(sender)
        {
            Entities = entities;
            Layer = layer;
        }

        public IEnumerable<GameEntity> Entities { get; private set; }
        public string Layer { get; private set; }
    }
}
