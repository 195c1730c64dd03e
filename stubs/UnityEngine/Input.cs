// Stand-in for UnityEngine.Input: settable input state; reports no input unless a runner sets it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Key names (KeyCode names or Unity key strings, case-insensitive). Down/Up sets are cleared after each frame.
        public static readonly HashSet<string> keysHeld = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public static readonly HashSet<string> keysDown = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public static readonly HashSet<string> keysUp = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public static readonly bool[] mouseButtonsHeld = new bool[3], mouseButtonsDown = new bool[3], mouseButtonsUp = new bool[3];
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || Array.IndexOf(mouseButtonsDown, true) >= 0; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(string name) { return keysHeld.Contains(name); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key.ToString()); }
        public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString()); }
        public static bool GetKeyUp(string name) { return keysUp.Contains(name); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key.ToString()); }
        public static bool GetMouseButton(int button) { return mouseButtonsHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseButtonsUp[button]; }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            Array.Clear(mouseButtonsDown, 0, 3);
            Array.Clear(mouseButtonsUp, 0, 3);
        }

        internal static void Reset()
        {
            EndFrame();
            keysHeld.Clear();
            Array.Clear(mouseButtonsHeld, 0, 3);
            axes.Clear();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
