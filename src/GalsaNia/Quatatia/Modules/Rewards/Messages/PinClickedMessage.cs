/*
 * Message carrying the sender and the type string of a pin that was clicked.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages
{
    public class PinClickedMessage : MessageBase
    {
        public PinClickedMessage(object sender, string pinType) 
            : base(sender)
        {
            this.PinType = pinType;
        }

        public string PinType { get; set; }
    }
}
