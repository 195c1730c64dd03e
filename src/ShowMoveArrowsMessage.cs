/*
 * Carries a sender and cells; CellOverlayRenderComponent rings their bounding box with four move
 * arrows, and an empty sequence hides the arrows.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowMoveArrowsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;

    public ShowMoveArrowsMessage(object sender, IEnumerable<Cell> cells)
    {
        _sender = sender;
        _cells = cells;
    }

    public object Sender { get { return _sender; } }
    public IEnumerable<Cell> Cells { get { return _cells; } }
}
