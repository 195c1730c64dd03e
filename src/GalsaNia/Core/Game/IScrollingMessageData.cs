using UnityEngine;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// How a scrolling text moves and fades.
    /// </summary>
    public interface IScrollingMessageData
    {
        Color StartColor { get; }
        Color EndColor { get; }
        float Time { get; }
        float ScrollDistance { get; }
        IScrollingMessageStateProvider State { get; }
        Vector2 FixOffset { get; }
    }
}
