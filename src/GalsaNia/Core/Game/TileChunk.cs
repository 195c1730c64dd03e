/*
 * Builds one Tile per distinct cell of an area, each typed by which of its neighbours lie outside
 * the area. Lookups and removals afterwards match tiles by coordinates or by type.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// The cells of an area as tiles typed by how they touch the outside (see Tile); fence building
    /// takes tiles out as it covers them.
    /// </summary>
    public class TileChunk
    {
        /// <summary>
        /// Each row is dx, dy, flag. Every missing straight neighbour adds its flag, so the flags
        /// combine: in a 3x3 block, cell (0,0) misses x-1 and y-1 and gets 1+2 = 3.
        /// </summary>
        private static readonly int[,] Straight = { { -1, 0, 1 }, { 0, -1, 2 }, { 1, 0, 4 }, { 0, 1, 8 } };
        private static readonly int[,] Diagonal = { { 1, 1, 16 }, { -1, 1, 32 }, { -1, -1, 64 }, { 1, -1, 128 } };

        private readonly List<Tile> _tiles = new List<Tile>();

        public TileChunk(IEnumerable<Cell> cells)
        {
            // The set drops duplicate input cells and makes each neighbour test a quick lookup.
            var area = new HashSet<Cell>(cells);
            foreach (var cell in area)
            {
                _tiles.Add(new Tile(cell.X, cell.Y, GetType(area, cell)));
            }
        }

        public IEnumerable<Tile> tiles
        {
            get { return _tiles; }
        }

        public Tile getTile(int x, int y)
        {
            // Null when no tile has these coordinates.
            return _tiles.FirstOrDefault(each => each.x == x && each.y == y);
        }

        public void removeTile(int x, int y)
        {
            _tiles.RemoveAll(each => each.x == x && each.y == y);
        }

        public void removeAll(int type)
        {
            _tiles.RemoveAll(each => each.type == type);
        }

        private static int GetType(HashSet<Cell> area, Cell cell)
        {
            int type = 0;
            for (int i = 0; i < 4; i++)
            {
                if (!area.Contains(cell.Translated(Straight[i, 0], Straight[i, 1])))
                {
                    type += Straight[i, 2];
                }
            }
            // Any outside straight side decides the type, so diagonals are checked only for cells
            // whose four straight neighbours are all inside.
            if (type != 0)
            {
                return type;
            }
            for (int i = 0; i < 4; i++)
            {
                if (!area.Contains(cell.Translated(Diagonal[i, 0], Diagonal[i, 1])))
                {
                    // Only the first missing diagonal in table order counts: in a 3x3 block
                    // without (2,2), cell (1,1) gets 16.
                    return Diagonal[i, 2];
                }
            }
            return Tile.Inside;
        }
    }
}
