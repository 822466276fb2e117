/*
 * Bus message whose Toggle asks StoniesNewsLetterPopup to show (true) or hide (false) itself.
 */
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.UI
{
    public class ToggleNewsPopupMessage : MessageBase
    {
        public bool Toggle;

        public ToggleNewsPopupMessage(object sender, bool toggle) : base(sender)
        {
            this.Toggle = toggle;
        }
    }
}
