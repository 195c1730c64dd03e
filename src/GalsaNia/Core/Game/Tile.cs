namespace GalsaNia.Core.Game
{
    /// <summary>
    /// One cell of a fence outline (see TileChunk) and which of its sides face the outside.
    /// type: 0 inside; straight sides 1 (x-1), 2 (y-1), 4 (x+1), 8 (y+1) added up (3, 6, 12, 9 are
    /// outer corners); only a diagonal outside gives an inner corner: 16 (+1,+1), 32 (-1,+1),
    /// 64 (-1,-1), 128 (+1,-1).
    /// </summary>
    public class Tile
    {
        public const int Inside = 0;

        public Tile(int x, int y, int type)
        {
            this.x = x;
            this.y = y;
            this.type = type;
        }

        public int x { get; private set; }
        public int y { get; private set; }
        public int type { get; private set; }

        /// <summary>
        /// Outside on exactly one straight side.
        /// </summary>
        public bool isEdge()
        {
            return type == 1 || type == 2 || type == 4 || type == 8;
        }

        /// <summary>
        /// An outer corner (two neighbouring sides outside) or an inner corner.
        /// </summary>
        public bool isCorner()
        {
            return type == 3 || type == 6 || type == 12 || type == 9 || type >= 16;
        }

        /// <summary>
        /// Outside on three or four straight sides (a one cell wide end).
        /// </summary>
        public bool isTip()
        {
            int sides = type < 16 ? type : 0;
            int count = 0;
            for (int bit = 1; bit <= 8; bit <<= 1)
            {
                if ((sides & bit) != 0)
                {
                    count++;
                }
            }
            return count >= 3;
        }
    }
}
