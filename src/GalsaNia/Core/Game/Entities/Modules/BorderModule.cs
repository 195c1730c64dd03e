using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// The fence of an enclosure, read from its owner's current footprint (local cells): the ring of
    /// cells touching the outside (also diagonally) carries the fence, the rest is the inner area.
    /// </summary>
    public class BorderModule : IGameEntityModule
    {
        public GameEntity Owner { get; set; }

        /// <summary>
        /// Local cells with all eight neighbours inside the footprint.
        /// </summary>
        public CellSet InnerCells
        {
            get { return Select(true); }
        }

        /// <summary>
        /// Local cells of the fence ring.
        /// </summary>
        public CellSet SpotCells
        {
            get { return Select(false); }
        }

        /// <summary>
        /// The footprint as fence tiles.
        /// </summary>
        public TileChunk GetChunk()
        {
            return new TileChunk(Owner.Spatial.LocalCells);
        }

        private CellSet Select(bool inner)
        {
            var result = new CellSet(0, 0, 0, 0);
            var cells = Owner.Spatial.LocalCells;
            foreach (var each in cells)
            {
                bool surrounded = Enumerable.Range(-1, 3).All(dx => Enumerable.Range(-1, 3).All(dy => cells.Contains(each.Translated(dx, dy))));
                if (surrounded == inner)
                {
                    result.Add(each);
                }
            }
            return result;
        }
    }
}
