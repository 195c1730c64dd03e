/*
 * Maps each cell to its own summed influence data. Data is created on a cell's first add or
 * remove, and only values are folded in, so callers' data objects are not kept.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Influence
{
    public class InfluenceMap : IInfluenceMap
    {
        private Dictionary<Cell, IInfluenceData> _map = new Dictionary<Cell, IInfluenceData>();
        
        public  virtual void AddInfluence(CellSet cells, IInfluenceData value)
        {
            foreach (var each in cells)
            {
                AddInfluence(each, value);
            }
        }

        public virtual void AddInfluence(Cell cell, IInfluenceData value)
        {
            if (!_map.ContainsKey(cell))
            {
                // Remove also creates the entry, so a remove before any add leaves negative
                // values.
                _map.Add(cell, new InfluenceData());
            }

            _map[cell].Add(value);
        }

        public virtual void RemoveInfluence(Cell cell, IInfluenceData value)
        {
            if (!_map.ContainsKey(cell))
            {
                _map.Add(cell, new InfluenceData());
            }

            _map[cell].Remove(value);
        }

        public virtual IInfluenceData GetInfluence(Cell cell)
        {
            if (!_map.ContainsKey(cell))
            {
                // Null means no add or remove has reached this cell; the probe skips such cells.
                return null;
            }

            return _map[cell];
        }
    }
}
