/*
 * Bus message reporting whether the friend buff is now active. The flag is fixed at construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendBuffChangedMessage : MessageBase
    {
        public bool Active { get; private set; }

        public FriendBuffChangedMessage(object sender, bool active) : base(sender)
        {
            Active = active;
        }
    }
}
