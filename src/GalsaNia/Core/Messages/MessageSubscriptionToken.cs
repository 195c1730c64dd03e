using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Handle of one subscription; disposing it unsubscribes the handler.
    /// </summary>
    public class MessageSubscriptionToken : IDisposable
    {
        private IMessageBus _bus;

        internal MessageSubscriptionToken(IMessageBus bus, Type messageType, Delegate handler)
        {
            _bus = bus;
            MessageType = messageType;
            Handler = handler;
        }

        internal Type MessageType { get; private set; }

        internal Delegate Handler { get; private set; }

        /// <summary>
        /// Set by the bus when the subscription is removed, so a delivery already under way skips it.
        /// </summary>
        internal bool Removed { get; set; }

        public void Dispose()
        {
            var bus = _bus;
            _bus = null;
            if (bus != null)
            {
                bus.Unsubscribe(this);
            }
        }
    }
}
