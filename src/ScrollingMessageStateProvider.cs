/*
 * Fixed state for a scrolling text: a key or text at a cell, with no icon and a font size of 32.
 */
using System;
using GalsaNia.Core.Game;

public class ScrollingMessageStateProvider : IScrollingMessageStateProvider {
    private readonly string _locakey;
    private readonly Cell _cell;

    public ScrollingMessageStateProvider(string locakey, Cell cell) {
        _locakey = locakey;
        _cell = cell;
    }

    /// <summary>
    /// Handlers are dropped, so Kill is never raised and the text lives until its fade time ends.
    /// </summary>
    public event EventHandler Kill {
        add{}
        remove{}
    }

    public string Text {
        get{ return _locakey; } 
    }

    public Cell Cell {
        get{ return _cell; } 
    }

    public string Icon {
        get { return string.Empty; }
    }

    public int? FontSize {
        get { return 32; }
    }
}
