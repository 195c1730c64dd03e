namespace GalsaNia.Core.Game
{
    /// <summary>
    /// An axis-aligned block of cells: X/Y is the lowest corner, Width/Height count cells.
    /// </summary>
    public class Rectangle2D
    {
        public Rectangle2D(int x, int y, int width, int height)
        {
            Reset(x, y, width, height);
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public void Reset(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
