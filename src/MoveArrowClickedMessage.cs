/*
 * Message carrying the grid direction of a clicked move arrow; the direction cannot change after
 * construction.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using UnityEngine;


public class MoveArrowClickedMessage : MessageBase
{
    public MoveArrowClickedMessage(object sender, Vector2 direction)
        : base(sender)
    {
        Direction = direction;
    }

    public Vector2 Direction { get; private set; }
}
