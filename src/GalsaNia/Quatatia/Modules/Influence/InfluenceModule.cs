/*
 * Adds an entity's influence to every cell it occupies and keeps that in step with the entity. It
 * saves a copy of the occupied cells when registering, so a later deregister removes the values
 * from exactly those cells even after the entity has moved. Setting the owner, changing a value,
 * moving, flipping or deforming each remove the old contribution before adding the current one.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Influence
{
    public class InfluenceModule : IGameEntityModule, ISpatialStateListener
    {
        private IInfluenceMap _influenceMap;
        private CellSet _registeredCells;
        private GameEntity _owner;
        private IInfluenceData _influenceData;

        public InfluenceModule(IInfluenceMap influenceMap, IInfluenceData data)
        {
            this._influenceMap = influenceMap;
            this._influenceData = data;
            InfluenceModule.InstanceCount++;
        }

        public GameEntity Owner
        {
            get
            {
                return this._owner;
            }

            set
            {
                // The old contribution is always removed; the new one is added only for a non-null
                // owner.
                this.Deregister();
                this._owner = value;
                if (value != null)
                {
                    Register();
                }
            }
        }

        public void SetInfluenceValue(JobType jobType, float value)
        {
            if (this._influenceData.GetInfluence(jobType) == value)
            {
                return;
            }

            // The map stores summed numbers rather than this object, so old values are removed
            // before the change. Going from 2 to 5 removes 2 and adds 5, a net change of 3 per
            // cell.
            this.Deregister();
            this._influenceData.SetInfluence(jobType, value);
            this.Register();
        }

        /// <summary>
        /// Rises in the constructor and falls in the finalizer, so it counts instances not yet
        /// finalized.
        /// </summary>
        public static int InstanceCount;

        ~InfluenceModule()
        {
            InstanceCount--;
        }

        private void Register()
        {
            if (this._registeredCells != null)
            {
                this.Deregister();
            }

            // Needs a non-null Owner with a Spatial. The copy keeps the registered cells apart
            // from later changes to the live set.
            this._registeredCells = this.Owner.Spatial.OccupiedCells.Clone();
            foreach (var each in this._registeredCells)
            {
                this._influenceMap.AddInfluence(each, this._influenceData);
            }
        }

        private void Deregister()
        {
            if (this._registeredCells != null)
            {
                foreach (var each in this._registeredCells)
                {
                    this._influenceMap.RemoveInfluence(each, this._influenceData);
                }
                this._registeredCells = null;
            }
        }

        public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
        {
            this.Register();
        }

        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            this.Register();
        }

        public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
            this.Register();
        }
    }
}
