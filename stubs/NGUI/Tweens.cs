// Stand-in for NGUI's tweens (UITweener and its Tween* types), UIPlayTween, UIPlayAnimation and AnimatedAlpha: values jump to their end, finish callbacks run on the next Update.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play sets the end value at once (to when forward, from when reversed). A tween that is enabled finishes on its next
/// Update: it applies the end value, disables itself and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mForward = true;

    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
        Sample(forward ? 1f : 0f, false);
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Plays in the direction opposite to the last one.</summary>
    public void Toggle() { Play(!mForward); }

    public void ResetToBeginning()
    {
        Sample(mForward ? 0f : 1f, false);
    }

    /// <summary>Applies the value at factor (0 = from, 1 = to).</summary>
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp(factor, 0f, 1f), isFinished);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    protected void Update()
    {
        Sample(mForward ? 1f : 0f, true);
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>The tween of type T on go (added if missing) with the given duration.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        return comp;
    }
}

/// <summary>Tweens the alpha of the widget or panel on its object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect Target()
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect == null) rect = GetComponentInChildren<UIRect>();
        return rect;
    }

    public float value
    {
        get
        {
            UIRect rect = Target();
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = Target();
            if (rect != null) rect.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.PlayForward();
        return comp;
    }
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.PlayForward();
        return comp;
    }
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, factor); }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.PlayForward();
        return comp;
    }
}

/// <summary>Tweens the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

/// <summary>Tweens the width of the widget on its object.</summary>
public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.width = Mathf.RoundToInt(from + (to - from) * factor);
    }

    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
        comp.from = widget.width;
        comp.to = width;
        comp.PlayForward();
        return comp;
    }
}

/// <summary>Tweens the height of the widget on its object.</summary>
public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.height = Mathf.RoundToInt(from + (to - from) * factor);
    }

    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
        comp.from = widget.height;
        comp.to = height;
        comp.PlayForward();
        return comp;
    }
}

/// <summary>Tweens position and scale from one transform (or the starting state) to another.</summary>
public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    private bool mCached;
    private Vector3 mPos;
    private Vector3 mScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        Transform t = transform;
        if (!mCached)
        {
            mCached = true;
            mPos = t.position;
            mScale = t.localScale;
        }
        t.position = Vector3.Lerp(from != null ? from.position : mPos, to.position, factor);
        t.localScale = Vector3.Lerp(from != null ? from.localScale : mScale, to.localScale, factor);
    }
}

/// <summary>Plays every tween on its own object.</summary>
public class UIPlayTween : MonoBehaviour
{
    public void Play(bool forward)
    {
        foreach (UITweener tw in GetComponents<UITweener>()) tw.Play(forward);
    }
}

/// <summary>Stands for an animation clip played on the object: there is no clip, onFinished runs on the next Update.</summary>
public class UIPlayAnimation : MonoBehaviour
{
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mPlaying;

    public void Play(bool forward)
    {
        Play(forward, true);
    }

    public void Play(bool forward, bool onlyIfDifferent)
    {
        mPlaying = true;
        enabled = true;
    }

    protected void Update()
    {
        if (!mPlaying) return;
        mPlaying = false;
        EventDelegate.Execute(onFinished);
    }
}

/// <summary>Applies alpha to the widget and panel on its object each LateUpdate.</summary>
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    protected void LateUpdate()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = alpha;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.alpha = alpha;
    }
}
