// Stand-in for NGUI's scrolling parts (UIScrollView, UIDragScrollView, UIWrapContent, UICenterOnChild, SpringPanel, SpringPosition) as the project changed them (UIFastSwiper, ScrollDirection).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolls its panel's content: moving the content by d moves this transform by d and the panel's clipOffset by -d,
/// so the visible region stays where it is. No momentum or spring-back is simulated.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical }

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public float momentumAmount = 35f;

    /// <summary>Project change: told about every drag step (notifyAboutDragEvent).</summary>
    public UIFastSwiper dragSubscriber;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected bool mCalculatedBounds = false;
    protected Bounds mBounds;
    protected bool mPressed = false;
    protected bool mDragStarted = false;
    protected Vector3 mMomentum = Vector3.zero;

    private void Cache()
    {
        if (mTrans == null) mTrans = transform;
        if (mPanel == null) mPanel = GetComponent<UIPanel>();
    }

    public UIPanel panel
    {
        get
        {
            Cache();
            return mPanel;
        }
    }

    public bool isDragging { get { return mPressed && mDragStarted; } }

    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

    /// <summary>Bounds of the content widgets in this transform's space (cached until recalculated).</summary>
    public virtual Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                Cache();
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans);
            }
            return mBounds;
        }
    }

    /// <summary>Moves the content so its top-left corner meets the top-left of the visible region.</summary>
    public void ResetPosition()
    {
        Cache();
        if (mPanel == null) return;
        mCalculatedBounds = false;
        Bounds b = bounds;
        Vector4 clip = mPanel.finalClipRegion;
        Vector3 rel = Vector3.zero;
        if (movement != Movement.Vertical) rel.x = (clip.x - clip.z * 0.5f) - b.min.x;
        if (movement != Movement.Horizontal) rel.y = (clip.y + clip.w * 0.5f) - b.max.y;
        MoveRelative(rel);
        mMomentum = Vector3.zero;
    }

    public void UpdateScrollbars()
    {
        UpdateScrollbars(true);
    }

    /// <summary>No scroll bars are driven by the stand-in; only the bounds are marked for recalculation.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds) mCalculatedBounds = false;
    }

    /// <summary>Mouse-wheel style scroll: the content moves by -100 × delta along the scroll axis (positive shows later items).</summary>
    public void Scroll(float delta)
    {
        MoveRelative(movement == Movement.Vertical ? new Vector3(0f, -delta * 100f, 0f) : new Vector3(-delta * 100f, 0f, 0f));
    }

    public void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            mDragStarted = false;
            mMomentum = Vector3.zero;
            return;
        }
        if (mDragStarted)
        {
            mDragStarted = false;
            UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
            if (center != null && center.enabled) center.Recenter();
        }
    }

    /// <summary>Moves the content by UICamera.currentTouch.delta (restricted to the movement axis).</summary>
    public void Drag()
    {
        if (!enabled || UICamera.currentTouch == null) return;
        if (dragSubscriber != null) dragSubscriber.notifyAboutDragEvent();
        mDragStarted = true;
        Vector2 d = UICamera.currentTouch.delta;
        mMomentum = MoveRelative(new Vector3(d.x, d.y, 0f));
    }

    private Vector3 MoveRelative(Vector3 rel)
    {
        Cache();
        if (movement == Movement.Horizontal) rel.y = 0f;
        else if (movement == Movement.Vertical) rel.x = 0f;
        rel.z = 0f;
        MoveContent(mTrans, mPanel, rel);
        return rel;
    }

    /// <summary>Moves t by rel and the panel's clipOffset by -rel, so the visible region stays where it is.</summary>
    internal static void MoveContent(Transform t, UIPanel panel, Vector3 rel)
    {
        t.localPosition = t.localPosition + rel;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            panel.clipOffset = new Vector2(co.x - rel.x, co.y - rel.y);
        }
    }
}

/// <summary>Passes press and drag events of its object on to a scroll view (its own, or the first in its parents).</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    private bool Find()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        return scrollView != null && NGUITools.GetActive(this);
    }

    protected void OnPress(bool pressed)
    {
        if (Find()) scrollView.Press(pressed);
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (Find()) scrollView.Drag();
    }
}

/// <summary>
/// Keeps its children in a line of itemSize steps and moves a child that leaves the visible region by more than half
/// the line to the other end (UpdateItem tells which way). OnMove runs whenever the panel scrolls.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected UIScrollView mScroll;
    protected bool mHorizontal = false;
    protected bool mFirstTime = true;
    protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortAlphabetically();
        WrapContent();
        if (mPanel != null) mPanel.onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel)
    {
        WrapContent();
    }

    private void CacheScrollView()
    {
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        mHorizontal = mScroll != null && mScroll.movement == UIScrollView.Movement.Horizontal;
    }

    /// <summary>Collects the children sorted by name and puts child i at i × itemSize (downwards when vertical).</summary>
    public virtual void SortAlphabetically()
    {
        CacheScrollView();
        mChildren.Clear();
        for (int i = 0; i < mTrans.childCount; ++i) mChildren.Add(mTrans.GetChild(i));
        mChildren.Sort(UIGrid.SortByName);
        for (int i = 0; i < mChildren.Count; ++i)
        {
            mChildren[i].localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
        }
    }

    public virtual void WrapContent()
    {
        if (mPanel == null || mTrans == null || mChildren.Count == 0) return;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i) corners[i] = mTrans.InverseTransformPoint(corners[i]);
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        float visible = (mHorizontal ? corners[2].x - corners[0].x : corners[2].y - corners[0].y) * 0.5f + itemSize;

        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? extents * 2f : (distance > extents ? -extents * 2f : 0f);

            if (shift != 0f)
            {
                if (mHorizontal) pos.x += shift;
                else pos.y += shift;
                int realIndex = mHorizontal ? Mathf.RoundToInt(pos.x / itemSize) : Mathf.RoundToInt(-pos.y / itemSize);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    t.localPosition = pos;
                    distance += shift;
                    // Moving towards the end of the line (right, or down) shows a following item.
                    bool next = mHorizontal ? shift > 0f : shift < 0f;
                    UpdateItem(t, i, next ? GalsaNia.Core.UI.ScrollDirection.NEXT : GalsaNia.Core.UI.ScrollDirection.PREV);
                }
            }
            else if (mFirstTime) UpdateItem(t, i, GalsaNia.Core.UI.ScrollDirection.NEXT);

            if (cullContent && !UICamera.IsPressed(t.gameObject))
            {
                NGUITools.SetActive(t.gameObject, Mathf.Abs(distance) < visible, false);
            }
        }
    }

    /// <summary>Called for a child that was wrapped to the other end (and for every child on the first wrap).</summary>
    protected virtual void UpdateItem(Transform item, int index, GalsaNia.Core.UI.ScrollDirection dir) { }
}

/// <summary>Centers the scroll view on one of this object's children, springing the panel there (see SpringPanel).</summary>
public class UICenterOnChild : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;

    private UIFastSwiper mSwiper;

    /// <summary>Project change: Recenter first asks the swiper, which may jump a whole page instead.</summary>
    public void subscribeToRecenterCalls(UIFastSwiper swiper)
    {
        mSwiper = swiper;
    }

    public void Recenter()
    {
        if (mSwiper != null && mSwiper.Recenter()) return;
        CenterOn(GetClosestChild());
    }

    /// <summary>The active child nearest to the center of the panel's visible region.</summary>
    public Transform GetClosestChild()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null) return null;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Transform closest = null;
        float min = float.MaxValue;
        Transform trans = transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform t = trans.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float sqr = (t.position - center).sqrMagnitude;
            if (sqr < min)
            {
                min = sqr;
                closest = t;
            }
        }
        return closest;
    }

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (target == null || panel == null) return;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Transform pt = panel.transform;
        Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(center);
        UIScrollView sv = panel.GetComponent<UIScrollView>();
        if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
        if (sv != null && sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
        offset.z = 0f;
        SpringPanel.Begin(panel.gameObject, pt.localPosition - offset).onFinished = onFinished;
    }
}

/// <summary>Moves a panel to a local position (adjusting clipOffset so the visible region stays); the move is immediate and onFinished runs on the next Update.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.onFinished = null;
        sp.enabled = true;
        UIScrollView.MoveContent(go.transform, go.GetComponent<UIPanel>(), pos - go.transform.localPosition);
        return sp;
    }

    protected void Update()
    {
        enabled = false;
        if (onFinished != null) onFinished();
    }
}

/// <summary>Moves an object to a local position; the move is immediate (strength does not matter) and the component disables itself on the next Update.</summary>
public class SpringPosition : MonoBehaviour
{
    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.enabled = true;
        go.transform.localPosition = pos;
        return sp;
    }

    protected void Update()
    {
        enabled = false;
    }
}
