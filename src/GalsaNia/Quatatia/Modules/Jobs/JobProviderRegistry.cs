/*
 * Maps grid cells to the set of job providers registered there and answers lookups by cell or by
 * the nearest cell offering a job type. Registration creates a cell's set on first use.
 * Deregistration removes the provider but keeps the cell key, so GetCellsWithJobProviders can
 * return cells whose set is empty. Because each cell holds a HashSet, registering the same
 * provider twice at one cell stores it once.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs.Messages;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class JobProviderRegistry : IJobProviderRegistry {
		private Dictionary<Cell, HashSet<IJobProvider>> _registry;
		private bool _debugActive;

		public JobProviderRegistry() {
			_registry = new Dictionary<Cell, HashSet<IJobProvider>>();
			_debugActive = false;
		}
		
		private void OnToggleDebugView (ToggleJobProviderDebugMessage msg)
		{
			if (!_debugActive) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, _registry.Keys.Where(key => _registry[key] != null && _registry[key].Count > 0)));
				_debugActive = true;
			} else {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage (this, Enumerable.Empty<Cell> ()));
				_debugActive = false;
			}
		}

		public void RegisterJobProviderAt(IJobProvider provider, Cell cell) {
			if (!_registry.ContainsKey(cell)) {
				_registry[cell] = new HashSet<IJobProvider>();
			}
			
			_registry[cell].Add(provider);
		}
		
		public void DeregisterJobProviderFrom(IJobProvider provider, Cell cell) {
			if (_registry.ContainsKey(cell)) {
				_registry[cell].Remove(provider);
			}
		}

		public IEnumerable<Cell> GetCellsWithJobProviders() {
			return _registry.Keys;
		}

		public IEnumerable<IJobProvider> GetJobProvidersAt(Cell cell) {
			return _registry.ContainsKey(cell) ? _registry[cell] : Enumerable.Empty<IJobProvider>();
		}

		/// <summary>
		/// Scans every registered cell and keeps the closest one whose set has a provider for
		/// jobType, using Manhattan distance. Ties keep the first cell met, since only a strictly
		/// smaller distance replaces the pick. Example: from (2,3), a match at (5,1) scores 3+2=5
		/// and one at (1,1) scores 1+2=3, so (1,1) wins. With no match, the returned pair has a
		/// null key and a null value.
		/// </summary>
		public KeyValuePair<Cell,IJobProvider> GetNearestJobProvider(Cell cell, JobType jobType) {
			KeyValuePair<Cell, IJobProvider> nearestPair = new KeyValuePair<Cell, IJobProvider>(null, null);
			var curMinimum = 99999999;
			
			foreach (KeyValuePair<Cell, HashSet<IJobProvider>> keyValuePair in _registry) {
				var provider = this.getJobProviderOfType(keyValuePair.Value, jobType);
				if (GetDistanceToCell(cell, keyValuePair.Key) < curMinimum && provider != null) {
					curMinimum = GetDistanceToCell(cell, keyValuePair.Key);
					nearestPair = new KeyValuePair<Cell, IJobProvider>(keyValuePair.Key, provider);
				}
			}
			
			return nearestPair;
		}

		private int GetDistanceToCell(Cell source, Cell target) {
			int dX = System.Math.Abs(source.X - target.X);
			int dY = System.Math.Abs(source.Y - target.Y);
			return dX + dY;
		}
		
		private IJobProvider getJobProviderOfType(IEnumerable<IJobProvider> registryNode, JobType jobType) {
			var providers = registryNode.Where((provider) => provider.HasJob(jobType));
			return providers.FirstOrDefault();
		}
	}
}
