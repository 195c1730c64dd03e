// Stand-in for UnityEngine.Rect: 2D rectangle with x/y at the minimum corner.
using System;
using System.Globalization;
namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _x, _y, _width, _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        public void Set(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        /// <summary>
        /// With a negative width these getters swap the ends, so xMin and xMax give the smaller and
        /// larger of x and x plus width; Unity's xMin returns x and its xMax returns x plus width
        /// as they stand, so Contains and Overlaps here also behave differently from Unity for such
        /// rects.
        /// </summary>
        public float xMin { get { return Math.Min(_x, _x + _width); } set { float m = xMax; _x = value; _width = m - _x; } }
        public float yMin { get { return Math.Min(_y, _y + _height); } set { float m = yMax; _y = value; _height = m - _y; } }
        public float xMax { get { return Math.Max(_x, _x + _width); } set { _width = value - _x; } }
        public float yMax { get { return Math.Max(_y, _y + _height); } set { _height = value - _y; } }

        public Vector2 position { get { return new Vector2(_x, _y); } set { _x = value.x; _y = value.y; } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }
        public Vector2 center
        {
            get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
            set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point) { return Contains((Vector2)point); }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public bool Equals(Rect o) { return _x.Equals(o._x) && _y.Equals(o._y) && _width.Equals(o._width) && _height.Equals(o._height); }
        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
