using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// Entity modules implementing this are told by the entity's spatial module when the entity
    /// moved, flipped or changed its footprint; each call gets the cells occupied before the change.
    /// </summary>
    public interface ISpatialStateListener
    {
        void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells);
        void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells);
        void OnDeformed(IEnumerable<Cell> oldOccupiedCells);
    }
}
