/*
 * Bus message carrying an unread-messages count, set once in the constructor and read-only
 * afterwards.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class UnreadMessagesCountChangedMessage : MessageBase
    {
        public int Count { get; private set; }

        public UnreadMessagesCountChangedMessage(object sender, int count) : base(sender)
        {
            Count = count;
        }
    }
}
