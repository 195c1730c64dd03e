/*
 * Checks where an enclosure may be placed. A footprint cell is invalid when the path manager
 * blocks it or another non-ground entity stands on it, except animals and enclosure objects, which
 * may lie inside the enclosure. The result replaces the base class's check and feeds its cached
 * invalid cells.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

class EnclosurePlacableModule : GenericEntityPlacableModule
{
    public EnclosurePlacableModule(GameEntity entity) : base(entity)
    {
    }

    protected override System.Collections.Generic.IEnumerable<Cell> FindInvalidCells()
    {
        return _entity.Spatial.OccupiedCells.Where(each => PathManager.IsBlocked(each) || _entity.EntityManager.GetNonGroundEntitiesAt(each).Where(eachInner => !eachInner.HasModule(typeof(AnimalPlacementModule)) && !eachInner.HasModule(typeof(GalsaNia.Quatatia.Park.EnclosureObjectDataProvider))).Except(Enumerable.Repeat(_entity, 1)).Any());
    }

    /// <summary>
    /// Resolved through the service locator on every access rather than stored.
    /// </summary>
    private IPathManager PathManager
    {
        get { return ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager; }
    }
}
