/*
 * Tracks which named pins an entity shows and announces changes on the message bus. ShowPin and
 * HidePin publish only when a name's visibility actually changes, keeping the visible list and the
 * published messages in step. A click forwards the pin name to every pin action handler on the
 * owner. Setting the owner to null hides and forgets every visible pin. Offsets and the pin base
 * type are stored for whoever reads them.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    using System.Collections.Generic;
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities.Modules;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Effects;
    using GalsaNia.Quatatia.Modules.Pins;
    using GalsaNia.Quatatia.WebServices;
    using GalsaNia.Core.Game.Entities;

    public class PinModule : GalsaNia.Core.Game.Entities.IGameEntityModule, IPinProvider {
        public const string PIN_BASE_STANDARD = "standardpin";
        public const string PIN_BASE_VARIANT1 = "variant1pin";
        public const string PIN_BASE_INVISIBLE = "invisible";

        private List<string> _visiblePins;
        private IMessageBus _messageBus;
        /// <summary>
        /// Shared across all instances: raised in each constructor and lowered only when the
        /// finalizer runs, so it counts instances not yet collected rather than ones still in use.
        /// </summary>
        public static int InstanceCount = 0;
        private float _offsetX = 0;
        private float _offsetY = 0;
        private string _pinbasetype;
        private GameEntity _owner;

        public PinModule(IMessageBus messageBus, string pinbasetype = PIN_BASE_STANDARD) {
            this._messageBus = messageBus;
            this._visiblePins = new List<string>();
            _pinbasetype = pinbasetype;
            InstanceCount++;
        }

        ~PinModule() {
           InstanceCount--;
        }

        public Cell GetPinCell() {
            // Returns null instead of throwing while the module has no owner or its owner has no
            // spatial part.
            if (this.Owner == null || this.Owner.Spatial == null) {
                return null;
            }
            return this.Owner.Spatial.Cell;
        }

        public GameEntity Entity {
            get { return this.Owner; }
        }

        public float GetOffsetX() {
            return this._offsetX;
        }

        public float GetOffsetY() {
            return this._offsetY;
        }

        public void SetOffset(float x, float y) {
            this._offsetX = x;
            this._offsetY = y;
        }

        public virtual void PinClicked(string type) {
            foreach(var handler in Owner.GetModules<IPinActionHandler>()) {
                handler.CommitPinAction(type);
            }
            // The name is dropped without publishing a hide message, so a later ShowPin with the
            // same name publishes again.
            this._visiblePins.Remove(type);
        }

        public void ShowPin(string pinName, int depth = 1) {
            // A second ShowPin for a visible name does nothing, so duplicates never reach the bus.
            if (!this._visiblePins.Contains(pinName))
            {
                this._messageBus.Publish<ShowPinMessage>(new ShowPinMessage(this, pinName, this, depth));
                this._visiblePins.Add(pinName);
            }
        }

        public virtual void HidePin(string pinName, EffectConfig effectConfig = null) {
            // Hiding a pin that is not visible publishes nothing; the optional effect config
            // travels with the message.
            if (this._visiblePins.Contains(pinName))
            {
                this._visiblePins.Remove(pinName);
                this._messageBus.Publish<HidePinMessage>(new HidePinMessage(this, pinName, this, effectConfig));
            }
        }

        public GameEntity Owner {
            get {
                return this._owner;
            }
            set {
                this._owner = value;
                // Only a null owner triggers cleanup; assigning another entity keeps the current
                // pins and publishes nothing.
                if (this._owner == null) {
                    foreach(var pin in this._visiblePins) {
                        _messageBus.Publish<HidePinMessage>(new HidePinMessage(this, pin, this));
                    }
                    this._visiblePins.Clear();
                }
            }
        }

        public IEnumerable<string> VisiblePins {
            get {
                return this._visiblePins;
            }
        }

        public string Pinbasetype {
            get { return this._pinbasetype; }
        }
    }
}
