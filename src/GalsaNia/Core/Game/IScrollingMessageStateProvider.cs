using System;

namespace GalsaNia.Core.Game
{
    /// <summary>
    /// What a scrolling text shows and where; Kill lets the provider end the text early.
    /// </summary>
    public interface IScrollingMessageStateProvider
    {
        event EventHandler Kill;
        Cell Cell { get; }
        string Text { get; }
        string Icon { get; }
        int? FontSize { get; }
    }
}
