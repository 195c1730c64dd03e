using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Publish/subscribe hub. Delivery is by the type argument of Publish: a message reaches the
    /// subscribers of exactly that type.
    /// </summary>
    public interface IMessageBus
    {
        MessageSubscriptionToken Subscribe<T>(Action<T> handler);

        void Unsubscribe(MessageSubscriptionToken token);

        void Publish<T>(T message);
    }
}
