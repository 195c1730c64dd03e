// Stand-in for NGUI controls (UIButton, UIToggle, UIInput, UIProgressBar/UISlider/UIScrollBar): state plus the event lists registered on them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs onClick when the object gets the OnClick message while enabled; swaps the sprite names of a UISprite on the same object.</summary>
public class UIButton : UIWidgetContainer
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    private string mNormalSprite;
    private bool mIsEnabled = true;

    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            if (isEnabled) SetSprite(value);
        }
    }

    /// <summary>Follows the collider's enabled flag when there is a collider.</summary>
    public virtual bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col != null ? col.enabled : mIsEnabled;
        }
        set
        {
            UISprite sprite = GetComponent<UISprite>();
            if (mNormalSprite == null && sprite != null) mNormalSprite = sprite.spriteName;
            mIsEnabled = value;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            SetSprite(value ? mNormalSprite : disabledSprite);
        }
    }

    private void SetSprite(string name)
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
    }

    protected virtual void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

/// <summary>
/// A checkbox / radio button. Toggles with the same non-zero group are exclusive; a grouped toggle can only be switched
/// off when optionCanBeNone is set. onChange runs on every change.
/// </summary>
public class UIToggle : UIWidgetContainer
{
    private static List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    public int group = 0;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set { Set(value); }
    }

    /// <summary>The active (enabled, in an active object) toggle of the group that is on, or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        list.RemoveAll(t => t == null);
        foreach (UIToggle t in list)
        {
            if (t.group == group && t.mIsActive && NGUITools.GetActive(t)) return t;
        }
        return null;
    }

    protected void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }

    protected virtual void OnClick()
    {
        if (enabled) value = !value;
    }

    private void Set(bool state)
    {
        if (!list.Contains(this)) list.Add(this);
        if (state == mIsActive) return;
        if (!state && group != 0 && !optionCanBeNone) return;

        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other != null && other.group == group && other.mIsActive) other.Change(false);
            }
        }
        Change(state);
    }

    private void Change(bool state)
    {
        mIsActive = state;
        UIToggle previous = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = previous;
    }
}

/// <summary>A text field: value is shown on the label, or defaultText while value is empty.</summary>
public class UIInput : MonoBehaviour
{
    public enum OnReturnKey { Default, Submit, NewLine }

    public UILabel label;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string mValue = "";
    private string mDefaultText;
    private bool mInit;

    private void Init()
    {
        if (mInit) return;
        mInit = true;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (mDefaultText == null) mDefaultText = label != null ? label.text : "";
    }

    public string defaultText
    {
        get
        {
            Init();
            return mDefaultText;
        }
        set
        {
            Init();
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public string value
    {
        get
        {
            Init();
            return mValue;
        }
        set
        {
            Init();
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            UpdateLabel();
            EventDelegate.Execute(onChange);
        }
    }

    private void UpdateLabel()
    {
        if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
    }

    /// <summary>Submit handlers are set up in NGUI's editor, and none are set up here, so submitting calls nothing.</summary>
    public void Submit() { }

    /// <summary>The stand-in has no keyboard focus, so there is nothing to remove.</summary>
    public void RemoveFocus() { }

    /// <summary>NGUI stores the value under a PlayerPrefs key set in the editor; no key is set in the stand-in, so nothing is saved.</summary>
    public void SaveValue() { }
}

/// <summary>A 0..1 value, snapped to numberOfSteps when that is above 1; onChange runs on every change.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private float mValue = 1f;

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float v = Mathf.Clamp(value, 0f, 1f);
            if (v == mValue) return;
            float before = this.value;
            mValue = v;
            if (before != this.value) EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}
