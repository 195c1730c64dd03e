// Stand-in for NGUI's UITable and UIGrid: lay out the child transforms in rows and columns.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the active children in rows of `columns` (0 = one row), each cell as big as the child's widgets plus padding
/// on every side. Reposition runs on Start and, after repositionNow, on the next LateUpdate.
/// </summary>
public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Direction { Down }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;

    protected UIPanel mPanel;
    protected bool mInitDone = false;
    protected bool mReposition = false;
    protected List<Transform> mChildren = new List<Transform>();

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    /// <summary>The active children in hierarchy order; built only while the cached list is empty.</summary>
    public List<Transform> children
    {
        get
        {
            if (mChildren.Count == 0)
            {
                Transform myTrans = transform;
                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform t = myTrans.GetChild(i);
                    if (t != null && NGUITools.GetActive(t.gameObject)) mChildren.Add(t);
                }
            }
            return mChildren;
        }
    }

    protected virtual void Start()
    {
        Init();
        Reposition();
        enabled = false;
    }

    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    protected void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        // Before Start on an active table the work waits for Start.
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
        {
            mReposition = true;
            return;
        }

        if (!mInitDone) Init();
        mReposition = false;
        mChildren.Clear();
        List<Transform> ch = children;
        if (ch.Count > 0) RepositionVariableSize(ch);
        if (keepWithinPanel && mPanel != null) mPanel.ConstrainTargetToBounds(transform, true);
        if (onReposition != null) onReposition();
    }

    protected virtual void RepositionVariableSize(List<Transform> children)
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
            Vector3 size = Vector3.Scale(b.size, t.localScale);
            Vector3 pos = t.localPosition;
            pos.x = x + padding.x;
            pos.y = -(y + padding.y);
            t.localPosition = pos;

            x += size.x + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, size.y);
            if (columns > 0 && ++col >= columns)
            {
                col = 0;
                x = 0f;
                y += rowHeight + padding.y * 2f;
                rowHeight = 0f;
            }
        }
    }
}

/// <summary>Places the children in one horizontal line, child i at x = i × cellWidth.</summary>
public class UIGrid : UIWidgetContainer
{
    public float cellWidth = 200f;

    protected bool mReposition = false;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    /// <summary>The children in hierarchy order, inactive ones included.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i) list.Add(myTrans.GetChild(i));
        return list;
    }

    protected void Start()
    {
        Reposition();
        enabled = false;
    }

    protected void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            Vector3 pos = list[i].localPosition;
            pos.x = i * cellWidth;
            pos.y = 0f;
            list[i].localPosition = pos;
        }
    }

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }

    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
}
