// Stand-in for NGUI widgets (UIRect, UIWidget, sprites, textures, labels, NGUIText): they keep their state, nothing is drawn.
using UnityEngine;

/// <summary>Base of widgets and panels: anchors (kept, not evaluated), alpha and corners.</summary>
public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
    }

    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] localCorners { get; }

    /// <summary>The local corners through this transform.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Matrix4x4 m = transform.localToWorldMatrix;
            for (int i = 0; i < 4; ++i) c[i] = m.MultiplyPoint3x4(c[i]);
            return c;
        }
    }

    /// <summary>Anchors are not evaluated by the stand-in, so an update changes nothing.</summary>
    public void Update() { UpdateAnchors(); }

    public void UpdateAnchors() { }

    public void ResetAnchors() { }
}

/// <summary>A rectangle of width × height around its pivot, with a color.</summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum AspectRatioSource { Free, BasedOnHeight }

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    protected Color mColor = Color.white;
    protected Pivot mPivot = Pivot.Center;
    protected int mWidth = 100;
    protected int mHeight = 100;

    public Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor = new Color(mColor.r, mColor.g, mColor.b, value); }
    }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            mHeight = value;
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(value * aspectRatio);
        }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
        if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(h * aspectRatio);
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 po = NGUIMath.GetPivotOffset(mPivot);
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public void SetDirty() { }

    public virtual void MarkAsChanged() { }
}

/// <summary>Base of objects that hold widgets (buttons, toggles, layout).</summary>
public class UIWidgetContainer : MonoBehaviour
{
}

public class UIBasicSprite : UIWidget
{
    private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
    }
}

/// <summary>An atlas sprite; the stand-in has no atlas and only keeps the name.</summary>
public class UISprite : UIBasicSprite
{
    public string spriteName { get; set; }

    /// <summary>Without an atlas there is no native size, so the dimensions stay as they are.</summary>
    public void MakePixelPerfect() { }

    /// <summary>The sprite's data in the atlas: null, as there is no atlas to hold the sprite.</summary>
    public UISpriteData GetAtlasSprite()
    {
        return null;
    }
}

public class UISpriteData
{
    public int width;
    public int height;
    public int paddingLeft;
    public int paddingRight;
    public int paddingTop;
    public int paddingBottom;
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
    private string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }

    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 1f);

    public int fontSize { get; set; } = 16;

    public Font trueTypeFont { get; set; }

    public FontStyle fontStyle { get; set; }

    /// <summary>Copies this label's settings into NGUIText for size calculations.</summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = fontSize;
        NGUIText.rectWidth = mWidth;
        NGUIText.rectHeight = mHeight;
    }
}

/// <summary>Text measuring with a fixed glyph size: every character is half the font size wide, every line one font size high.</summary>
public static class NGUIText
{
    public static int fontSize = 16;
    public static int rectWidth = 1000000;
    public static int rectHeight = 1000000;

    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines) if (line.Length > longest) longest = line.Length;
        return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
    }
}
