/*
 * Checks whether an animal may be placed where its footprint now lies, and whether it could be
 * placed at another cell. GetInvalidCells collects every reason that applies and the cells it
 * blocks, and it combines its own checks with the enclosure's own cell check. AnyInvalidCellsAt is
 * a lighter yes/no test: it shifts the whole footprint to the candidate cell and checks each
 * shifted cell. Both read only the entity's Spatial data and the EntityManager, so they hold no
 * state between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;

internal class AnimalPlacementModule : IPlacableModule
{
    private readonly GameEntity _entity;

    public AnimalPlacementModule(GameEntity entity)
    {
        _entity = entity;
    }

    /// <summary>
    /// The reasons list is created here and filled through the cast alias sr, so callers always get
    /// a non-null list. Cells are deduplicated at the end but reasons are not, so one reason can
    /// appear more than once.
    /// </summary>
    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
    {
        var inValidCells = new List<Cell>();
        reasons = new List<NotPlacableReason>();
        var sr = (List<NotPlacableReason>)reasons;

        // first check we are on the new enclosure
        GameEntity newEnclosure =
            _entity.Spatial.OccupiedCells.SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(@each)).FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());

        if (newEnclosure == null)
        {
            sr.Add(NotPlacableReason.NoEnclosure);
            inValidCells.AddRange(_entity.Spatial.OccupiedCells);
        }

        var animalDataProvider = _entity.GetModule<AnimalDataProvider>();
        // The animal is held back when it still belongs to another enclosure that has a breeding
        // running. This also fires when no new enclosure was found, because null differs from the
        // old enclosure.
        if (animalDataProvider.EnclosureEntity != null && animalDataProvider.EnclosureEntity != newEnclosure
            && animalDataProvider.EnclosureEntity.GetModule<EnclosureBreedingModule>().CurrentBreeding != null)
        {
            sr.Add(NotPlacableReason.NeededForBreeding);
            inValidCells.AddRange(_entity.Spatial.OccupiedCells);
        }

        // Searches every enclosure on the GameObject layer, not only the one under the animal, so
        // this reason means that no enclosure anywhere can host the animal.
        var possibleEncolsures = _entity.EntityManager.GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<EnclosureContainerModule>());
        if (!possibleEncolsures.Any(each => each.CanHost(_entity)))
        {
            sr.Add(NotPlacableReason.NoMatchingEnclosure);
            inValidCells.AddRange(_entity.Spatial.OccupiedCells);
        }

        if (newEnclosure != null)
        {
            IEnumerable<NotPlacableReason> enclosureReasons;
            inValidCells.AddRange(newEnclosure.GetModule<EnclosureContainerModule>().GetInvalidCells(_entity, out enclosureReasons, false));
            sr.AddRange(enclosureReasons);
        }
        inValidCells = inValidCells.Distinct().ToList();
        return inValidCells;
    }

    public bool AnyInvalidCellsAt(Cell cell)
    {
        // The offset from the entity's anchor cell to the candidate is applied to every occupied
        // cell. Example: anchor (5,5), candidate (7,4) gives dx=2, dy=-1, so footprint cells (5,5)
        // and (6,5) are tested at (7,4) and (8,4).
        int dx = cell.X - _entity.Spatial.Cell.X;
        int dy = cell.Y - _entity.Spatial.Cell.Y;

        GameEntity newEnclosure = _entity.Spatial.OccupiedCells.SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(dx,dy))).FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());

        // A return of true means the placement is invalid. Unlike GetInvalidCells, this test
        // ignores breeding and other enclosures.
        if (newEnclosure == null)
            return true;

        foreach (var occupiedCell in _entity.Spatial.OccupiedCells)
        {
            // The animal itself and the enclosure entity are excluded, so only other non-ground
            // objects on the shifted cell block it.
            IEnumerable<GameEntity> otherEntitiesOnThatCell = _entity.EntityManager.GetNonGroundEntitiesAt(occupiedCell.Translated(dx,dy)).Where(each => !each.HasModule<EnclosureContainerModule>()).Except(Enumerable.Repeat(_entity, 1));
            var blocked = ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager.IsBlocked(occupiedCell.Translated(dx, dy));
            var outsideInnerCells = !newEnclosure.GetModule<EnclosureContainerModule>().GetInnerCells().Contains(occupiedCell.Translated(dx, dy));
            if (otherEntitiesOnThatCell.Any() || blocked || outsideInnerCells)
            {
                return true;
            }
        }
        
        // enclosure might not fit animal
        if(!newEnclosure.GetModule<EnclosureContainerModule>().CanHost(_entity))
            return true;

        return false;
    }

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }
}
