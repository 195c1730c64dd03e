using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// An entity module that tells whether the entity may stand where it currently is.
    /// </summary>
    public interface IPlacableModule
    {
        IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons);
        IEnumerable<Cell> GetOccupiedCells();
        bool AnyInvalidCellsAt(Cell cell);
    }
}
