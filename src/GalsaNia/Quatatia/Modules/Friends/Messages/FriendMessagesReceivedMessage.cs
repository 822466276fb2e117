/*
 * Bus message carrying a batch of friend chat messages. FriendMessages rebuilds its whole chat
 * text from this sequence each time one is published.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendMessagesReceivedMessage : MessageBase
    {
        public IEnumerable<IFriendMessage> Messages { get; private set; }

        public FriendMessagesReceivedMessage(object sender, IEnumerable<IFriendMessage> messages) : base(sender)
        {
            Messages = messages;
        }
    }
}
