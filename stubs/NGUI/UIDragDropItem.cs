// Stand-in for NGUI's UIDragDropItem: an object the user drags by touch (driven by the OnDragStart/OnDrag/OnDragEnd messages).
using UnityEngine;

/// <summary>
/// OnDragStart begins the drag (OnDragDropStart), each OnDrag of the same touch moves the object (OnDragDropMove), and
/// OnDragEnd drops it on the touch's current object (OnDragDropRelease).
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    public bool cloneOnDrag = false;

    protected Transform mTrans;
    protected Transform mParent;
    protected Collider mCollider;
    protected UIRoot mRoot;
    protected int mTouchID = int.MinValue;
    protected UIDragScrollView mDragScrollView;

    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnDragStart()
    {
        if (!enabled || mTouchID != int.MinValue) return;
        OnDragDropStart();
    }

    protected void OnDrag(Vector2 delta)
    {
        if (!enabled || mTouchID != UICamera.currentTouchID) return;
        OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
    }

    protected void OnDragEnd()
    {
        if (!enabled || mTouchID != UICamera.currentTouchID) return;
        OnDragDropRelease(UICamera.currentTouch != null ? UICamera.currentTouch.current : null);
    }

    protected virtual void OnDragDropStart()
    {
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        if (mCollider != null) mCollider.enabled = false;
        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition = mTrans.localPosition + delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mTouchID = int.MinValue;
        if (mCollider != null) mCollider.enabled = true;
        if (mDragScrollView != null) mDragScrollView.enabled = true;
    }
}
