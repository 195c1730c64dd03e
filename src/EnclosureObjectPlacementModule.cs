/*
 * Decides whether an enclosure object can stand at its entity's position, or at a candidate cell,
 * by finding the enclosure container under its footprint. GetInvalidCells judges the current
 * position and returns reasons with the cells. AnyInvalidCellsAt shifts the whole footprint to a
 * candidate anchor and returns only a yes/no answer. Both treat a missing container as making
 * every cell invalid. They do the same when the container already holds another object of the same
 * enclosure object type.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

internal class EnclosureObjectPlacementModule : IPlacableModule
{
    private readonly GameEntity _entity;

    public EnclosureObjectPlacementModule(GameEntity entity)
    {
        _entity = entity;
    }

    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
    {
        // Takes the first container module found on any non-ground entity over any occupied cell,
        // so if the footprint spans two enclosures, the one reached first in cell order is used.
        var enclosureContainerModule = _entity.Spatial.OccupiedCells
            .SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each).SelectMany(each_ => each_.GetModules<EnclosureContainerModule>())).FirstOrDefault();
        if (enclosureContainerModule == null)
        {
            // Without a container no per-cell test is possible, so the whole footprint is reported
            // with a single reason.
            reasons = Enumerable.Repeat(NotPlacableReason.NoEnclosure, 1);
            return _entity.Spatial.OccupiedCells;
        }

        if (IsAlreadyPlaced(enclosureContainerModule))
        {
            reasons = Enumerable.Repeat(NotPlacableReason.AlreadyPlaced, 1);
            return _entity.Spatial.OccupiedCells;
        }

        // Per-cell checks are handed to the container itself only when a container exists and
        // holds no other object of the same type.
        return enclosureContainerModule.GetInvalidCells(_entity, out reasons, false);
    }

    public bool AnyInvalidCellsAt(Cell cell)
    {
        // Offset from the current anchor to the candidate: anchor (4,4) and cell (6,3) give x=2,
        // y=-1, and every occupied cell is tested shifted by (2,-1).
        var x = cell.X - _entity.Spatial.Cell.X;
        var y = cell.Y - _entity.Spatial.Cell.Y;

        var enclosureContainerModule = _entity.Spatial.OccupiedCells
        .SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y)).SelectMany(each_ => each_.GetModules<EnclosureContainerModule>())).FirstOrDefault();

        if (enclosureContainerModule == null)
        {
            // No container under the shifted footprint makes the candidate invalid at once.
            return true;
        }

        foreach (var each in _entity.Spatial.OccupiedCells)
        {
            // A shifted cell is blocked by any non-ground entity except those carrying an
            // enclosure container module and this entity itself.
            var entities = _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y)).Where(each_ => !each_.HasModule<EnclosureContainerModule>()).Except(Enumerable.Repeat(_entity, 1));

            var isPathBlocked = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager.IsBlocked(each.Translated(x, y));

            // The shifted cell must be one of the container's inner cells, not merely under the
            // container.
            var isInvalidCell = !enclosureContainerModule.GetInnerCells().Contains(each.Translated(x, y));

            if (entities.Any()
                || isPathBlocked
                || isInvalidCell)
            {
                return true;
            }
        }

        // The duplicate check runs last, only after every shifted cell has passed the per-cell
        // tests.
        var placed = IsAlreadyPlaced(enclosureContainerModule);
        if (placed)
            return true;
        return false;
    }

    private bool IsAlreadyPlaced(EnclosureContainerModule container)
    {
        var contained = container.ContainedUnits.SelectMany(each => each.GetModules<GalsaNia.Quatatia.Park.EnclosureObjectDataProvider>());
        var provider = _entity.GetModule<GalsaNia.Quatatia.Park.EnclosureObjectDataProvider>();
        // The entity's own provider is excluded, so checking an object already inside the
        // enclosure does not flag it against itself.
        var other = contained.Any(each => each.Owner != _entity && each.EnclosureObjectType == provider.EnclosureObjectType);
        return other;
    }

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }
}
