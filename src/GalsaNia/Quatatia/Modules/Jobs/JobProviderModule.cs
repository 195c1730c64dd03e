/*
 * Entity module that registers its job provider with a registry at a set of cells and keeps that
 * registration in step with its owner. Setting a live owner, or any spatial change while the owner
 * is alive, runs ReRegister. ReRegister takes the owner's occupied cells, drops every earlier
 * registration and registers again. A null or non-live owner instead resets the cell set and
 * deregisters. _registeredCells records what was registered so that Deregister can undo it.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class JobProviderModule : IGameEntityModule, ISpatialStateListener {
		private IJobProviderRegistry _registry;
		private List<Cell> _registeredCells = new List<Cell>();
		private CellSet _cellSet;
		private GameEntity _owner;
		private IJobProvider _jobProvider;
		/// <summary>
		/// Counts constructed modules, and the finalizer decrements it, so it tracks instances not
		/// yet collected.
		/// </summary>
		public static int InstanceCount = 0;

		public JobProviderModule(IJobProviderRegistry registry, CellSet localSpotCells, IJobProvider provider) {
			_registry = registry;
			_cellSet = localSpotCells;
			_jobProvider = provider;
			++InstanceCount;
		}

		public GameEntity Owner {
			get { return _owner; }
			set {
				_owner = value;
				if (_owner != null && _owner.CurrentState == GameEntityState.ALIVE) {
					this.ReRegister();
				} else {
					_cellSet = new CellSet(0, 0, 0, 0);
					Deregister();
				}
			}
		}

		~JobProviderModule() {
			--InstanceCount;
		}

		protected virtual IEnumerable<Cell> getCellsToRegister() {
			return _cellSet.Except(_registeredCells);
		}

		public void ReRegister() {
			// Without an owner, the cells passed to the constructor are kept and used.
			if (_owner != null)
				_cellSet = _owner.Spatial.OccupiedCells;
			Deregister();
			// Deregister has just emptied _registeredCells, so the base implementation yields the
			// whole cell set.
			var cellsToRegister = this.getCellsToRegister();
			foreach (var cell in cellsToRegister) {
				RegisterAt(cell);
			}
		}

		protected virtual bool RegisterAt(Cell cell) {
			_registeredCells.Add(cell);
			_registry.RegisterJobProviderAt(_jobProvider, cell);
			return true;
		}

		protected virtual bool DeregisterFrom(Cell cell) {
			_registry.DeregisterJobProviderFrom(_jobProvider, cell);
			return true;
		}

		private void Deregister() {
			if (_registeredCells != null && _registeredCells.Count > 0) {
				foreach (var cell in _registeredCells.Distinct().ToList()) {
					DeregisterFrom(cell);
				}
				_registeredCells.Clear();
			}
		}

		public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells) {
			if (this.Owner.CurrentState == GameEntityState.ALIVE)
				ReRegister();
		}

		public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) {
			if (this.Owner.CurrentState == GameEntityState.ALIVE)
				ReRegister();
		}

		public void OnDeformed(IEnumerable<Cell> oldOccupiedCells) {
			if (this.Owner.CurrentState == GameEntityState.ALIVE)
				ReRegister();
		}
	}
}
