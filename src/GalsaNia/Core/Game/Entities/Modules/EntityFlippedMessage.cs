using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// An entity was flipped; OldOccupiedCells are the cells it covered before.
    /// </summary>
    public class EntityFlippedMessage : MessageBase
    {
        public EntityFlippedMessage(object sender, GameEntity entity, IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            OldOccupiedCells = oldOccupiedCells;
        }

        public GameEntity Entity { get; private set; }
        public IEnumerable<Cell> OldOccupiedCells { get; private set; }
    }
}
