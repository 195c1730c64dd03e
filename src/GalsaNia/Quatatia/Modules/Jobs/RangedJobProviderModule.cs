/*
 * Job provider module that registers only on path-network nodes around its owner, not on the
 * owner's own cells. The candidates are the owner's bordering cells. A border cell that is not a
 * path node is extended outward, up to _spotRange steps, until a node is found.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class RangedJobProviderModule : JobProviderModule,IGameEntityManagerListener {
		private readonly int _spotRange;
		private PathNetwork _pathNetwork;
		private IInstanceManager _instanceManager;
		private CellSet _borderCells;
		/// <summary>
		/// This counter is separate from the base counter, and constructing this type increments
		/// both.
		/// </summary>
		public static int InstanceCount = 0;

		public RangedJobProviderModule(IInstanceManager instanceManager, IJobProviderRegistry registry, CellSet localSpotCells, int spotRange, IJobProvider provider)
			: base(registry, localSpotCells, provider) {
			_spotRange = spotRange;
			_instanceManager = instanceManager;
			++InstanceCount;
		}

		~RangedJobProviderModule() {
			--InstanceCount;
		}

		protected override IEnumerable<Cell> getCellsToRegister() {
			_borderCells = Owner.Spatial.OccupiedCells.GetBorderingCells();
			return _borderCells;
		}

		protected override bool RegisterAt(Cell cell) {
			if (_pathNetwork == null) {
				var currentPark = _instanceManager.GetInstanceByGameEntity(Owner);
				if (currentPark != null)
					_pathNetwork = currentPark.PathNetwork;
			}

			// With no park found for the owner, nothing is registered and the cell reports
			// failure.
			if (_pathNetwork == null)
				return false;

			var result = TryToRegisterAt(cell);

			if (!result) {
				// The returned cell's X and Y serve as the step direction. Example: border cell
				// (4,7) with direction (1,0) and range 3 tries (5,7), (6,7) and (7,7), stopping at
				// the first path node.
				var neighbour = Owner.Spatial.OccupiedCells.GetNextCellInBorderDirection(cell);
				if (neighbour != null) {
					int dX = neighbour.X;
					int dY = neighbour.Y;
					
					for (int i = 1; i <= _spotRange; i++) {
						var cellToCheck = Cell.GetCell(cell.X + dX * i, cell.Y + dY * i);
						result = TryToRegisterAt(cellToCheck);
						if (result) {
							break;
						}
					}
				}
			}

			return result;
		}

		private bool TryToRegisterAt(Cell cell) {
			if (_pathNetwork.IsNode(cell)) {
				return base.RegisterAt(cell);
			}

			return false;
		}

		public void OnNewEntityManager(IEntityManager oldValue) {
			this.ReRegister();
		}
	}
}
