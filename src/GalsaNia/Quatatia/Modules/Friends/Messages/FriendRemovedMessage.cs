/*
 * Payload-free bus message. CompleteAllFriendJobsRequestCommand publishes it after starting its
 * point fetches.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
    public class FriendRemovedMessage : MessageBase
    {
        public FriendRemovedMessage(object sender) : base(sender)
        {
        }
    }
}
