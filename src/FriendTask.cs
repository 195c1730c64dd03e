/*
 * Makes one job on a friend's park entity a clickable pin. Setting Done is the one place where
 * state changes publish messages. Done true runs the optional click callback, hides the pin with
 * the configured effect and raises DoneChanged. Done false shows the pin again at its depth.
 * Spawn, RemovePin and Focus publish pin messages without changing Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;

public class FriendTask : IPinProvider
{
    private string _jobType;

    private GameEntity _entity;

    private IMessageBus _messageBus;

    private bool _done;

    private int _depth;

    private OnClickDelegate _onClick;

    private EffectConfig _effectConfig;

    /// <summary>
    /// Used only by Clone, which fills every field through the object initializer.
    /// </summary>
    private FriendTask()
    {
    }

    public FriendTask(string jobType, GameEntity entity, IMessageBus messageBus, EffectConfig effect, OnClickDelegate onClick = null)
    {
        this._jobType = jobType;
        this._entity = entity;
        this._messageBus = messageBus;
        this._onClick = onClick;
        this._effectConfig = effect;
    }

    public event EventHandler DoneChanged;

    protected virtual void OnDoneChanged()
    {
        EventHandler handler = this.DoneChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    public int Depth
    {
        get
        {
            return this._depth;
        }

        set
        {
            this._depth = value;
        }
    }

    public bool Done
    {
        get
        {
            return this._done;
        }

        set
        {
            // Setting the same value is ignored, so no message or event is sent twice.
            if (this._done == value)
            {
                return;
            }

            this._done = value;

            if (this._done)
            {
                if (this._onClick != null)
                {
                    // The callback runs before the hide-pin message goes out.
                    this._onClick();
                }
                this._messageBus.Publish(new HidePinMessage(this, this._jobType, this, this._effectConfig));
            }
            else
            {
                this._messageBus.Publish(new ShowPinMessage(this, this._jobType, this, this._depth));
            }

            this.OnDoneChanged();
        }
    }

    public void Spawn()
    {
        // Done tasks stay hidden, so tasks already done when the visit starts get no pin.
        if (this._done)
        {
            return;
        }

        this._messageBus.Publish(new ShowPinMessage(this, this._jobType, this, this._depth));
    }

    public void PinClicked(string type)
    {
        // Clicks on pins of another job type are ignored even though they reach this provider.
        if (type != this._jobType)
        {
            return;
        }

        this.Done = true;
    }

    public Cell GetPinCell()
    {
        return this._entity.Spatial.Cell;
    }

    public GameEntity Entity
    {
        get
        {
            return this._entity;
        }
    }

    public IEnumerable<string> VisiblePins
    {
        // Gives one entry, the job type, while not done, and none once done.
        get { return this._done ? Enumerable.Empty<string>() : Enumerable.Repeat(this._jobType, 1); }
    }

    public float GetOffsetX()
    {
        return default(float);
    }

    public float GetOffsetY()
    {
        return default(float);
    }

    public void RemovePin()
    {
        // Hides the pin with no effect and leaves Done and DoneChanged unchanged.
        this._messageBus.Publish(new HidePinMessage(this, this._jobType, this, new EffectConfig { EffectType = EffectType.None }));
    }

    public void Focus()
    {
        this._messageBus.Publish(new FocusMessage(this.GetPinCell(), this));
    }

    public FriendTask Clone()
    {
        // Copies the listed fields only; DoneChanged handlers are not carried over, so SpawnTasks
        // subscribes each clone itself.
        var clone = new FriendTask()
            {
                _done = this._done, 
                _entity = this._entity, 
                _jobType = this._jobType, 
                _messageBus = this._messageBus, 
                _depth = this._depth,
                _onClick = this._onClick,
                _effectConfig = this._effectConfig
            };
        return clone;
    }

    public delegate void OnClickDelegate();
}
