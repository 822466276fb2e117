/*
 * Declares a message bus: subscribe a handler to a message type, publish to subscribers, and
 * unsubscribe with the returned token.
 */
using System;

namespace GalsaNia.Core.Messages
{
    public interface IMessageBus
    {
        MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage;

        void Unsubscribe(MessageSubscriptionToken token);

        void Unsubscribe<T>(MessageSubscriptionToken token) where T : IMessage;

        void Publish<T>(T message) where T : IMessage;
    }
}
