/*
 * Entity that occupies a settable CellSet of grid cells.
 */
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IStaticEntity
    {
        CellSet OccupiedCells 
        { 
            get; set; 
        }
    }
}
