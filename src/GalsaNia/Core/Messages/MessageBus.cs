using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Messages
{
    public class MessageBus : IMessageBus
    {
        // Kept in subscription order; a message goes to every subscription whose type the message
        // is assignable to, so subscribers of a base message type also receive derived messages.
        private readonly List<MessageSubscriptionToken> _subscriptions = new List<MessageSubscriptionToken>();

        public MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            var token = new MessageSubscriptionToken(this, typeof(T), message => handler((T)message));
            _subscriptions.Add(token);
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            _subscriptions.Remove(token);
        }

        public void Unsubscribe<T>(MessageSubscriptionToken token) where T : IMessage
        {
            Unsubscribe(token);
        }

        public void Publish<T>(T message) where T : IMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            var messageType = message.GetType();
            // Handlers may subscribe or unsubscribe while the message is delivered; those changes
            // apply from the next message on.
            foreach (var token in _subscriptions.ToArray())
            {
                if (token.MessageType.IsAssignableFrom(messageType))
                {
                    token.Deliver(message);
                }
            }
        }
    }
}
