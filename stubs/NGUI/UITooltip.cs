// Stand-in for NGUI's UITooltip: one tooltip instance that shows a text and fades its widgets in or out.
using UnityEngine;

/// <summary>ShowText sets the text on the instance and fades in (empty text fades out); the fade completes on the next Update.</summary>
public class UITooltip : MonoBehaviour
{
    protected static UITooltip mInstance;

    public Camera uiCamera;
    public UILabel text;
    public UISprite background;
    public float appearSpeed = 10f;

    protected Transform mTrans;
    protected float mTarget = 0f;
    protected float mCurrent = 0f;
    protected Vector3 mPos;
    protected UIWidget[] mWidgets;

    protected virtual void Awake()
    {
        mInstance = this;
    }

    protected virtual void OnDestroy()
    {
        if (mInstance == this) mInstance = null;
    }

    protected virtual void Start()
    {
        mTrans = transform;
        mWidgets = GetComponentsInChildren<UIWidget>();
        mPos = mTrans.localPosition;
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        SetAlpha(0f);
    }

    protected virtual void Update()
    {
        if (mCurrent != mTarget)
        {
            mCurrent = mTarget;
            SetAlpha(mCurrent);
        }
    }

    protected virtual void SetAlpha(float val)
    {
        if (mWidgets == null) return;
        foreach (UIWidget w in mWidgets) if (w != null) w.alpha = val;
    }

    protected virtual void SetText(string tooltipText)
    {
        if (text != null && !string.IsNullOrEmpty(tooltipText))
        {
            mTarget = 1f;
            text.text = tooltipText;
        }
        else mTarget = 0f;
    }

    public static void ShowText(string tooltipText)
    {
        if (mInstance != null) mInstance.SetText(tooltipText);
    }
}
