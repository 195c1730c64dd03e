/*
 * Carries the cell a listener should focus on, plus the message sender.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class FocusMessage : MessageBase
{
    private readonly Cell _cell;

    public FocusMessage(Cell cell, object sender)
        : base(sender)
    {
        this._cell = cell;
    }

    public Cell Cell { get { return this._cell; } }
}
