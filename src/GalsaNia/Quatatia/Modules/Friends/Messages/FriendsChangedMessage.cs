/*
 * Bus message carrying a friend sequence and a separate Total. Total is passed in independently,
 * so it need not match the number of items in Friends.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendsChangedMessage : MessageBase
    {
        public IEnumerable<IFriend> Friends { get; private set; }
        public int Total { get; private set; }

        public FriendsChangedMessage(object sender, IEnumerable<IFriend> friends, int total) : base(sender)
        {
            Friends = friends;
            Total = total;
        }
    }
}
