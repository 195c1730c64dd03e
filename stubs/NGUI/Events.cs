// Stand-in for NGUI's event plumbing (EventDelegate, UIEventListener, UICamera): handlers registered in code are called when the object gets the event message.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in NGUI event lists (UIButton.onClick, UITweener.onFinished ...).</summary>
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public void Execute()
    {
        if (mCallback != null) mCallback();
    }

    /// <summary>Calls every delegate of the list (a copy of it, so handlers may change the list).</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray()) if (del != null) del.Execute();
    }

    /// <summary>Adds the callback unless the list already holds it; returns the list entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate del in list) if (del != null && del.mCallback == callback) return del;
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].mCallback == callback)
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}

/// <summary>Forwards the event messages its GameObject receives to the delegates set on it.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onHover;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }

    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    /// <summary>The listener on the object, added if there is none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

/// <summary>
/// Input state as NGUI's event camera exposes it. The stand-in reads no input, so there is no current touch:
/// currentTouch stays null and currentTouchID -1.
/// </summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
    }

    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;

    /// <summary>Receives events that hit no UI object (kept; the stand-in does no hit testing).</summary>
    public static GameObject fallThrough;

    public static bool IsPressed(GameObject go)
    {
        return go != null && currentTouch != null && currentTouch.pressed == go;
    }
}
