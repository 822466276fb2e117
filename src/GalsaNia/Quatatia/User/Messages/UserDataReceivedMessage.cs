/*
 * Hands a freshly received GetUserResponse to subscribers on the message bus, together with the
 * sender that received it.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages
{
    public class UserDataReceivedMessage : MessageBase
    {
        public GetUserResponse UserData { get; private set; }

        public UserDataReceivedMessage(object sender, GetUserResponse userData) : base(sender)
        {
            UserData = userData;
        }
    }
}
