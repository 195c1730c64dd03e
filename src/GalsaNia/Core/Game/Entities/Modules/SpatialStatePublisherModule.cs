/*
 * Bridges spatial listener callbacks to the message bus: SpatialModule finds this module among its
 * entity's ISpatialStateListener modules and calls it after each move, flip or deform. Each call
 * publishes one message that carries Owner and the cells occupied before the change.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// Turns its entity's spatial changes into bus messages (moved, flipped, deformed).
    /// </summary>
    public class SpatialStatePublisherModule : IGameEntityModule, ISpatialStateListener
    {
        private readonly IMessageBus _bus;

        public SpatialStatePublisherModule(IMessageBus bus)
        {
            _bus = bus;
        }

        public GameEntity Owner { get; set; }

        public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
            // The old and new origin cells are dropped; the message gets only the previous
            // footprint.
            _bus.Publish(new EntityMovedMessage(this, Owner, oldOccupiedCells));
        }

        public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
        {
            _bus.Publish(new EntityFlippedMessage(this, Owner, oldOccupiedCells));
        }

        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            _bus.Publish(new EntityDeformedMessage(this, Owner, oldOccupiedCells));
        }
    }
}
