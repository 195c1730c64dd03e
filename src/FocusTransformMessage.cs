/*
 * Immutable message carrying a world-space target position and its sender. Both values are set
 * once in the constructor and exposed read-only.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

public class FocusTransformMessage : IMessage
{
    private readonly Vector3 _target;

    private readonly object _sender;

    public FocusTransformMessage(Vector3 target, object sender)
    {
        this._target = target;
        this._sender = sender;
    }

    public Vector3 Target
    {
        get { return this._target; }
    }

    public object Sender
    {
        get { return this._sender; }
    }
}
