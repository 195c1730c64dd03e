/*
 * Default placement check for entities: a footprint cell is invalid when another non-ground entity
 * stands on it or the path manager marks it blocked. The invalid cells and their single
 * PlaceOccupied reason are cached. They are recomputed only when the spatial part reports a move,
 * a flip or a deformation. Subclasses change the cached check by overriding FindInvalidCells.
 * AnyInvalidCellsAt instead tests a candidate anchor live and always uses the base rule.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

class GenericEntityPlacableModule : ISpatialStateListener, IPlacableModule
{
    protected readonly GameEntity _entity;
    private readonly List<Cell> _invalidCells;
    private readonly List<NotPlacableReason> _reasons;

    public GenericEntityPlacableModule(GameEntity entity)
    {
        _entity = entity;
        _invalidCells = new List<Cell>();
        _reasons = new List<NotPlacableReason>();
    }

    private void RenewInvalidCellsAndReasons()
    {
        // Both lists are cleared before refilling, so a reason never outlives the cells that
        // caused it.
        _reasons.Clear();
        _invalidCells.Clear();
        _invalidCells.AddRange(FindInvalidCells());
        if (_invalidCells.Any())
        {
            // At most one reason is ever added, however many cells are invalid.
            _reasons.Add(NotPlacableReason.PlaceOccupied);
        }
    }

    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
    {
        // Returns the cached lists themselves, so they are empty until the first spatial event and
        // change under callers on each recompute.
        reasons = _reasons;
        return _invalidCells;
    }

    protected virtual IEnumerable<Cell> FindInvalidCells()
    {
        return GetInvalidCells();
    }

    public bool AnyInvalidCellsAt(Cell cell)
    {
        // Uses the private base rule, not FindInvalidCells, so overrides in subclasses do not
        // affect this check.
        return GetInvalidCells(cell).Count() > 0;
    }

    private IEnumerable<Cell> GetInvalidCells(Cell pos = null)
    {
        // A null position means the current anchor, which gives a zero offset.
        if (pos == null)
        {
            pos = _entity.Spatial.Cell;
        }
        var x = pos.X - _entity.Spatial.Cell.X;
        var y = pos.Y - _entity.Spatial.Cell.Y;
        return _entity.Spatial.OccupiedCells.Where(each => _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y)).Except(Enumerable.Repeat(_entity, 1)).Any() || ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager.IsBlocked(each.Translated(x, y)));
    }

    public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }
}
