/*
 * Published by ChangeUserNameCommand after every rename reply, so subscribers must check
 * Response.Success themselves.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.DataTransfer;

namespace GalsaNia.Quatatia.User.Messages {
    public class UserNameChangedMessage : MessageBase {
        public ChangeUserNameResponse Response { get; set; }
        public UserNameChangedMessage(object sender, ChangeUserNameResponse response) : base(sender) {
            Response = response;
        }
    }
}
