using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    /// <summary>
    /// Published by TutorialButton on a click, or when its toggle turns on. Conditions match on
    /// Button.Id and SubId.
    /// </summary>
    public class TutorialButtonClickedMessage : MessageBase
    {
        /// <summary>
        /// Gets the clicked button.
        /// </summary>
        /// <value>The clicked tutorial button.</value>
        public TutorialButton Button { get; private set; }

        public TutorialButtonClickedMessage(object sender, TutorialButton button) : base(sender)
        {
            Button = button;
        }
    }
}
