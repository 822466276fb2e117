/*
 * Message carrying an AllowedInput value, fixed once constructed, along with its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Messages
{
    public class SetAllowedInputMessage : MessageBase
    {
        public SetAllowedInputMessage(object sender, AllowedInput allowed) : base(sender)
        {
            Allowed = allowed;
        }

        public AllowedInput Allowed { get; private set; }
    }
}
