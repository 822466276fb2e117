/*
 * Pairs a subscribed message type with a callback that delivers messages to the handler. Only the
 * bus can create a token. Disposing the token removes the subscription from the bus that issued
 * it, so a using block ends the subscription.
 */
using System;

namespace GalsaNia.Core.Messages
{
    public class MessageSubscriptionToken : IDisposable
    {
        private readonly IMessageBus _bus;
        private readonly Type _messageType;
        private readonly Action<IMessage> _deliver;

        internal MessageSubscriptionToken(IMessageBus bus, Type messageType, Action<IMessage> deliver)
        {
            _bus = bus;
            _messageType = messageType;
            _deliver = deliver;
        }

        internal Type MessageType
        {
            get { return _messageType; }
        }

        internal void Deliver(IMessage message)
        {
            // Passes the message to the stored callback unchanged. The message type is held
            // separately in MessageType.
            _deliver(message);
        }

        public void Dispose()
        {
            _bus.Unsubscribe(this);
        }
    }
}
