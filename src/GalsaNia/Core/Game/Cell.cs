using System;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// A grid coordinate of the park. Cells compare by value, so any two cells with the same X and Y
    /// are equal and hash alike.
    /// </summary>
    public class Cell : IEquatable<Cell>
    {
        private Cell(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }

        public static Cell Empty
        {
            get { return GetCell(0, 0); }
        }

        public static Cell GetCell(int x, int y)
        {
            return new Cell(x, y);
        }

        public Cell Translated(int dx, int dy)
        {
            return new Cell(X + dx, Y + dy);
        }

        /// <summary>
        /// Mirrors the cell across the diagonal (X and Y swap), which is how entities flip on the grid.
        /// </summary>
        public Cell Flipped()
        {
            return new Cell(Y, X);
        }

        public int DistanceSqr(Cell other)
        {
            int dx = X - other.X;
            int dy = Y - other.Y;
            return dx * dx + dy * dy;
        }

        public bool Equals(Cell other)
        {
            return !ReferenceEquals(other, null) && X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Cell);
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Y;
        }

        public static bool operator ==(Cell a, Cell b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Cell a, Cell b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return "(" + X + "," + Y + ")";
        }
    }
}
