using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A set of cells (an entity's footprint, a spot area...). Each cell is held once; enumeration
    /// keeps the order in which cells were first added.
    /// </summary>
    public class CellSet : IEnumerable<Cell>
    {
        private static readonly Cell[] Directions = { Cell.GetCell(1, 0), Cell.GetCell(-1, 0), Cell.GetCell(0, 1), Cell.GetCell(0, -1) };

        private readonly List<Cell> _cells = new List<Cell>();
        private readonly HashSet<Cell> _lookup = new HashSet<Cell>();

        /// <summary>
        /// Starts with the width x height block at x, y; (0, 0, 0, 0) gives an empty set.
        /// </summary>
        public CellSet(int x, int y, int width, int height)
        {
            Add(x, y, width, height);
        }

        public int Count
        {
            get { return _cells.Count; }
        }

        /// <summary>
        /// The smallest rectangle holding every cell; (0, 0, 0, 0) for an empty set.
        /// </summary>
        public Rectangle2D Bounds
        {
            get
            {
                if (_cells.Count == 0)
                {
                    return new Rectangle2D(0, 0, 0, 0);
                }
                int minX = _cells.Min(each => each.X);
                int minY = _cells.Min(each => each.Y);
                return new Rectangle2D(minX, minY, _cells.Max(each => each.X) - minX + 1, _cells.Max(each => each.Y) - minY + 1);
            }
        }

        public void Add(Cell cell)
        {
            if (_lookup.Add(cell))
            {
                _cells.Add(cell);
            }
        }

        public void Add(int x, int y, int width, int height)
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Add(Cell.GetCell(x + i, y + j));
                }
            }
        }

        public bool Contains(Cell cell)
        {
            return _lookup.Contains(cell);
        }

        public CellSet Clone()
        {
            var clone = new CellSet(0, 0, 0, 0);
            foreach (var each in _cells)
            {
                clone.Add(each);
            }
            return clone;
        }

        /// <summary>
        /// The cell of this set nearest to the given one (by squared distance); null for an empty set.
        /// </summary>
        public Cell GetClosest(Cell cell)
        {
            Cell closest = null;
            int best = int.MaxValue;
            foreach (var each in _cells)
            {
                int distance = each.DistanceSqr(cell);
                if (distance < best)
                {
                    best = distance;
                    closest = each;
                }
            }
            return closest;
        }

        /// <summary>
        /// True when the cell is in the set or shares an edge with a cell of the set.
        /// </summary>
        public bool HasContactOrContains(Cell cell)
        {
            return Contains(cell) || Directions.Any(each => Contains(cell.Translated(each.X, each.Y)));
        }

        /// <summary>
        /// The cells outside the set that share an edge with it.
        /// </summary>
        public CellSet GetBorderingCells()
        {
            var result = new CellSet(0, 0, 0, 0);
            foreach (var each in _cells)
            {
                foreach (var direction in Directions)
                {
                    var neighbour = each.Translated(direction.X, direction.Y);
                    if (!Contains(neighbour))
                    {
                        result.Add(neighbour);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For a bordering cell, the unit step pointing away from the set (from the set cell it
        /// touches toward it); null when the cell touches no cell of the set.
        /// </summary>
        public Cell GetNextCellInBorderDirection(Cell borderCell)
        {
            foreach (var direction in Directions)
            {
                if (Contains(borderCell.Translated(-direction.X, -direction.Y)))
                {
                    return direction;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the cell count, then X and Y of each cell.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(_cells.Count);
            foreach (var each in _cells)
            {
                writer.Write(each.X);
                writer.Write(each.Y);
            }
        }

        /// <summary>
        /// Replaces the content with cells written by Serialize.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            _cells.Clear();
            _lookup.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int x = reader.ReadInt32();
                Add(Cell.GetCell(x, reader.ReadInt32()));
            }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return _cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
