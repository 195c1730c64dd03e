// Stand-in for UnityEngine.Random: shared random number source.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random _rng = new System.Random();

        // 0..1, both ends included.
        public static float value
        {
            get { lock (_rng) return (float)(_rng.Next(0, 16777217) / 16777216.0); }
        }

        // Float range: max is included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Int range: max is excluded; returns min when the range is empty.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (_rng) return _rng.Next(min, max);
        }
    }
}
