// Stand-in for NGUI's UIPanel, UIDrawCall and UIRoot: a panel is a clip rectangle that can be offset; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    /// <summary>Called whenever clipOffset changes (scrolling).</summary>
    public OnClippingMoved onClipMove;

    public int startingRenderQueue = 3000;

    private float mAlpha = 1f;
    private Vector2 mClipOffset = Vector2.zero;

    public int depth { get; set; }

    public override float alpha { get { return mAlpha; } set { mAlpha = value; } }

    public UIDrawCall.Clipping clipping { get; set; } = UIDrawCall.Clipping.None;

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset == value) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    /// <summary>The panel has no clip rectangle of its own, so it views the whole screen.</summary>
    public Vector2 GetViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    /// <summary>The visible region as center x, y and size z, w: the screen, moved by clipOffset.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
        }
    }

    /// <summary>Corners of the visible region in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    public override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f;
            float x1 = x0 + r.z, y1 = y0 + r.w;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    /// <summary>The stand-in does not constrain content; nothing is moved.</summary>
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        return false;
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, ConstrainButDontClip }
}

public class UIRoot : MonoBehaviour
{
}
