using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// An entity moved; OldOccupiedCells are the cells it covered before.
    /// </summary>
    public class EntityMovedMessage : MessageBase
    {
        public EntityMovedMessage(object sender, GameEntity entity, IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            OldOccupiedCells = oldOccupiedCells;
        }

        public GameEntity Entity { get; private set; }
        public IEnumerable<Cell> OldOccupiedCells { get; private set; }
    }
}
