using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using UnityEngine;

/// <summary>
/// Message that requests a scrolling text. It also serves as the data passed to
/// ScrollingTextBehavior.Init.
/// </summary>
public class ShowScrollingMessageMessage : IMessage, IScrollingMessageData {
    private static readonly Vector2 StandardFixOffset = new Vector2(0, -60);

    private const float StandardScrollDistance = 160;
    private const float StandardFadingTime = 3f;

    private readonly Color _startColor;
    private readonly Color _endColor;
    private readonly float _time;
    private readonly float _scrollDistance;
    private readonly IScrollingMessageStateProvider _state;
    private readonly object _sender;
    private readonly Vector2 _fixOffset;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ShowScrollingMessageMessage"/> class.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="state">State (will be called IStateProvider).</param>
    /// <param name="startColor">Start color.</param>
    /// <param name="endColor">End color.</param>
    /// <param name="scrollDistance">Scroll distance is the distance the text will move.</param>
    /// <param name="time">Time.</param>
    public ShowScrollingMessageMessage(object sender, IScrollingMessageStateProvider state, Color startColor, Color endColor, float scrollDistance, float time, Vector2 fixOffset) {
        _state = state;
        _time = time;
        // A zero offset means the default (0, -60) is used, so an explicit offset of exactly zero
        // cannot be requested.
        if (fixOffset != default(Vector2)) {
            _fixOffset = fixOffset;
        } else {
            _fixOffset = StandardFixOffset;
        }
        _sender = sender;
        _startColor = startColor;
        _endColor = endColor;
        _scrollDistance = scrollDistance;
    }

    /// <summary>
    /// Convenience form that fades the given color to fully transparent, over 160 units and 3
    /// seconds.
    /// </summary>
    public ShowScrollingMessageMessage(object sender, string text, Color color, Cell cell,
        Vector2 fixedOffset = default(Vector2))
        : this(sender, new ScrollingMessageStateProvider(text, cell), color, new Color(color.r, color.g, color.b, 0),
            StandardScrollDistance, StandardFadingTime, fixedOffset) {
    }

    #endregion
    
    #region Properties

    /// <summary>
    /// Gets the color of the start.
    /// </summary>
    /// <value>The color of the start.</value>
    public Color StartColor {
        get { return _startColor; }
    }

    /// <summary>
    /// Gets the color of the end.
    /// </summary>
    /// <value>The color of the end.</value>
    public Color EndColor {
        get { return _endColor; }
    }

    /// <summary>
    /// Gets the time.
    /// </summary>
    /// <value>The time.</value>
    public float Time {
        get { return _time; }
    }

    /// <summary>
    /// Gets the scroll distance.
    /// </summary>
    /// <value>The scroll distance.</value>
    public float ScrollDistance {
        get { return _scrollDistance; }
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    public IScrollingMessageStateProvider State {
        get { return _state; }
    }

    /// <summary>
    /// Gets the sender.
    /// </summary>
    /// <value>The sender.</value>
    public object Sender {
        get { return _sender; }
    }

    public Vector2 FixOffset { get {
        return _fixOffset;
    } }
    #endregion
}
