/*
 * Carries the result of a credential check across the message bus, with the sender and a Reason
 * value saying whether the username was taken, the passwords differed, or they passed.
 */
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.Modules.User.Messages
{
    public class ValidatedCredentialsMessage : MessageBase
    {
        public enum Reason
        {
            UsernameAllreadyGiven = 0,
            PasswordsDontMatch = 1,
            CredentialsAreValid = 2,
            AccountSet = 3
        }

        public Reason MessageReason { get; private set; }

        public ValidatedCredentialsMessage(object sender, Reason reason) : base(sender)
        {
            MessageReason = reason;
        }
    }
}
