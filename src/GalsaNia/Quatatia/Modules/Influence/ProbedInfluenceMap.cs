/*
 * Wraps a raw influence map with a sampling probe and caches one sampled result per cell. Writes
 * go straight to the raw map and then empty the cache, so the first GetInfluence for a cell after
 * any change samples through the probe again. A debug toggle message publishes the cached cells
 * that carry enclosure influence, and the next toggle publishes an empty set.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Jobs;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Influence {
	public class ProbedInfluenceMap : IInfluenceMap {
		private InfluenceMap _rawMap;
		private InfluenceProbe _probe;
		private bool _debugActive = false;
		private Dictionary<Cell, IInfluenceData> _cachedMap = new Dictionary<Cell, IInfluenceData>();

		public ProbedInfluenceMap()
			: base() {
			_rawMap = new InfluenceMap();
			_probe = new InfluenceProbe(_rawMap, 2);
			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ToggleJobProviderDebugMessage>(OnToggleDebugView);
		}

		public virtual void AddInfluence(CellSet cells, IInfluenceData value) {
			_rawMap.AddInfluence(cells, value);
			// Clearing every entry, not just the written cells, leaves no stale sample, whichever
			// cells the probe reads.
			ClearCache();
		}

		public virtual void AddInfluence(Cell cell, IInfluenceData value) {
			_rawMap.AddInfluence(cell, value);
			ClearCache();
		}

		public virtual void RemoveInfluence(Cell cell, IInfluenceData value) {
			_rawMap.RemoveInfluence(cell, value);
			ClearCache();
		}

		public virtual IInfluenceData GetInfluence(Cell cell) {
			if (_cachedMap.ContainsKey(cell)) {
				return _cachedMap[cell];
			}
			IInfluenceData data = new InfluenceData();
			// On a miss, the probe fills a fresh InfluenceData, which is then stored. Callers
			// asking for the same cell get that same instance until the next write clears the
			// cache.
			_probe.Sample(_rawMap, cell, data);
			_cachedMap.Add(cell, data);
			return data;
		}

		private void OnToggleDebugView(ToggleJobProviderDebugMessage msg) {
			if (!_debugActive) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, _cachedMap.Keys.Where(key => _cachedMap[key] != null && _cachedMap[key].GetInfluence(JobType.Enclosures) > 0)));
				_debugActive = true;
			} else {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowInvalidCellsMessage(this, System.Linq.Enumerable.Empty<Cell>()));
				_debugActive = false;
			}
		}

		private void ClearCache() {
			_cachedMap.Clear();
		}
	}
}
