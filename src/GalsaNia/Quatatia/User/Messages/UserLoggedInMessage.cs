/*
 * A payload-free bus signal that a login has completed.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
    public class UserLoggedInMessage : MessageBase
    {
        public UserLoggedInMessage(object sender) : base(sender)
        {
        }
    }
}
