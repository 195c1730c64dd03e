/*
 * Animates one floating text over a game cell, which rises, fades and then destroys itself. Init
 * runs right after creation and copies colors, duration, distance, offset and state from the
 * message data. Each Update refreshes the localized text, sets the color and scroll offset from
 * elapsed time, and destroys the object once the duration passes. The base class positions it from
 * the cell, the offsets and the camera zoom.
 */
using GalsaNia.Core.Game;
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ScrollingTextBehavior : MoveToGameObject  {

    /// <summary>
    /// Update fades with the slope MNonFading and the offset CNonFading, so the fade starts
    /// halfway through the lifetime (NonFadingTime).
    /// </summary>
    private const float NonFadingTime = 0.5f;
    private const float MNonFading = 2f;
    private const float CNonFading = -1f;

    public UISprite Icon;

    private UILabel _label;
    private Color _color;
    private Color _targetColor;
    private float _fadeTime;
    private float _scrollingDistance;
    private IScrollingMessageStateProvider _state;
    private float _startTime;
    private float _scrollOffset;
    private Vector2 _fixOffset;
    private float _appliedAlpha;

    /// <summary>
    /// Shared by all instances and looked up lazily on first use.
    /// </summary>
    private static CameraComponent _camera;
    private static ILocalization _localization;

    /// <summary>
    /// Initialize the specified fading time.
    /// </summary>
    public void Init(IScrollingMessageData data, Camera gameCamera, Camera uiCamera) {
        _color = data.StartColor;
        _targetColor = data.EndColor;
        _fadeTime = data.Time;
        _scrollingDistance = data.ScrollDistance;
        _state = data.State;
        _fixOffset = data.FixOffset;
        _state.Kill += OnKill;
        
        _label = gameObject.GetComponent<UILabel>();
        _label.color = _color;
        _appliedAlpha = _color.a;
        _label.text = GetText(_state.Text);

        GameCam = gameCamera;
        UICam = uiCamera;
        if (_state.FontSize.HasValue) {
            _label.fontSize = _state.FontSize.Value;
        }

        if (Icon != null) {
            if (!string.IsNullOrEmpty(_state.Icon)) {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = _state.Icon;
            } else {
                Icon.gameObject.SetActive(false);
            }
        }
    }

    private string GetText(string text) {
        if (_localization == null) {
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
        }
        // Falls back to the raw text when no localization service exists or the key is unknown, so
        // plain text is shown as is.
        if (_localization == null || !_localization.HasKey(text)) {
            return text;
        }
        return _localization.GetString(text);
    }

    private void OnKill(object sender, EventArgs e) {
        Destroy();
    }

    public void Awake() {
        base.Awake();
        _startTime = Time.time;

        if (_camera == null) {
            _camera = GameObject.FindObjectOfType<CameraComponent>();
        }
    }

	public void Update() {
        _label.text = GetText(_state.Text);

        // A duration of zero or less disables fading, scrolling and self-destruction.
        if (_fadeTime <= 0) {
            return;
        }
        var normalizedSeconds = (Time.time - _startTime)/_fadeTime;

        // Stays 0 for the first half and rises to 1 at the end. With a duration of 3 s, at 2.25 s
        // normalizedSeconds is 0.75, this value is 0.5, and the lerp factor is sin(π/4), about
        // 0.71.
        var normalizedFadingTime = Math.Max(0, normalizedSeconds * MNonFading + CNonFading);

        // A zero alpha set from outside hides the text and is kept until it is set back.
        var hidden = _label.color.a == 0f && _appliedAlpha != 0f;
        // The applied alpha is remembered so the next frame can tell its own fade from an outside
        // reset to zero.
        _label.color = Color.Lerp(_color, _targetColor, (float)Math.Sin(normalizedFadingTime * 0.5 * Math.PI));
        _appliedAlpha = _label.color.a;
        if (hidden) {
            _label.color = new Color(_label.color.r, _label.color.g, _label.color.b, 0f);
        }
        _label.effectColor = new Color(_label.effectColor.r, _label.effectColor.g, _label.effectColor.b, _label.color.a);

        // Rises along a quarter sine to the full distance; with a distance of 160 at 0.75, it is
        // about 148.
        _scrollOffset = (float) (_scrollingDistance *
                                 (Math.Sin(normalizedSeconds * 0.5 * Math.PI)));

        if (Time.time > (_startTime + _fadeTime)) {
            Destroy();
        }
    }

    private void Destroy() {
        // Detaching first removes the object from its parent's children at once, since Destroy
        // only takes effect at the end of the frame.
        transform.parent = null;
        Destroy(gameObject);
    }

    protected override Vector2 GetScreenSpaceOffset() {
        return new Vector2(_fixOffset.x, _fixOffset.y + _scrollOffset);
    }

    protected override Vector3 GetWorldPosition() {
        // Cell Y maps to negative world Z.
        return new Vector3(_state.Cell.X, 0, -_state.Cell.Y);
    }

    protected override float Scale {
        get { return _camera.Zoom; }
    }
} //class
