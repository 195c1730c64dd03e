// Stand-in for small UnityEngine enums and the Touch struct.
namespace UnityEngine
{
    public enum KeyCode { A = 97 }

    [System.Flags]
    public enum HideFlags { HideAndDontSave = 13 }

    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum Space { World = 0, Self = 1 }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum FontStyle { Normal = 0 }

    // A finger on the screen; the input stand-in reports none.
    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
    }
}
