// Stand-in for UnityEngine.Time: frame time advanced by FrameLoop.Tick.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            // Unlike Unity, no maximumDeltaTime cap limits deltaTime here.
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            s_clock = Stopwatch.StartNew();
        }
    }
}
