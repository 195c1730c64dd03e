/*
 * Carries a sender and a cell sequence; CellOverlayRenderComponent replaces its valid-cell overlay
 * with these cells, and an empty sequence only clears it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowValidCellsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;

    public ShowValidCellsMessage(object sender, IEnumerable<Cell> cells)
    {
        _sender = sender;
        _cells = cells;
    }

    public object Sender { get { return _sender; } }
    public IEnumerable<Cell> Cells { get { return _cells; } }
}
