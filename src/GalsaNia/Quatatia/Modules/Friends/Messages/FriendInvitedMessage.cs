/*
 * Bus message with no payload beyond its sender, announcing a friend invite.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendInvitedMessage : MessageBase
    {
        public FriendInvitedMessage(object sender) : base(sender)
        {
        }
    }
}
