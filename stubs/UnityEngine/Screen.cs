// Stand-in for UnityEngine.Screen: a settable 1024x768 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static float dpi { get; set; } = 160f;

        internal static void Reset()
        {
            width = 1024;
            height = 768;
            dpi = 160f;
        }
    }
}
