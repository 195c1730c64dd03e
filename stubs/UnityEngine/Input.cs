// Stand-in for UnityEngine.Input: there is no keyboard, mouse or touch screen, so every query answers "no input".
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static bool anyKeyDown { get { return false; } }

        // There are no touches, so every index is out of range.
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
