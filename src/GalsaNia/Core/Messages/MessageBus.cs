using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Keeps the subscriptions per message type. Handlers run in subscription order on a copy of
    /// the list, so they may subscribe or unsubscribe while a message is delivered.
    /// </summary>
    public class MessageBus : IMessageBus
    {
        private readonly Dictionary<Type, List<MessageSubscriptionToken>> _subscriptions = new Dictionary<Type, List<MessageSubscriptionToken>>();

        public MessageSubscriptionToken Subscribe<T>(Action<T> handler)
        {
            var token = new MessageSubscriptionToken(this, typeof(T), handler);
            List<MessageSubscriptionToken> list;
            if (!_subscriptions.TryGetValue(typeof(T), out list))
            {
                list = new List<MessageSubscriptionToken>();
                _subscriptions[typeof(T)] = list;
            }
            list.Add(token);
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            token.Removed = true;
            _subscriptions[token.MessageType].Remove(token);
        }

        public void Publish<T>(T message)
        {
            List<MessageSubscriptionToken> list;
            if (!_subscriptions.TryGetValue(typeof(T), out list) || list.Count == 0)
            {
                return;
            }

            foreach (var token in list.ToArray())
            {
                // A handler earlier in this round may have unsubscribed this one.
                if (!token.Removed)
                {
                    ((Action<T>)token.Handler)(message);
                }
            }
        }
    }
}
