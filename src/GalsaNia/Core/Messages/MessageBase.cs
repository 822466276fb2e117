/*
 * Stores the sender once at construction. Every message class shown here builds on it.
 */
namespace GalsaNia.Core.Messages
{
    public abstract class MessageBase : IMessage
    {
        private readonly object _sender;

        protected MessageBase(object sender)
        {
            _sender = sender;
        }

        public object Sender
        {
            get { return _sender; }
        }
    }
}
