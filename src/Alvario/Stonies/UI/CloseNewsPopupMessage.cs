/*
 * Message with no payload. StoniesOldStandartNewsLayout publishes it, and StoniesNewsLetterPopup
 * closes itself when it receives one.
 */
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.UI
{
    public class CloseNewsPopupMessage : MessageBase
    {
        public CloseNewsPopupMessage(object sender) : base(sender)
        {
        }
    }
}
