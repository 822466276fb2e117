/*
 * Announces a finished tutorial; TutorialFinishedCondition compares this tutorial's Name with its
 * configured id.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialFinishedMessage : MessageBase
    {
        public TutorialFinishedMessage(object sender, ITutorial tutorial) : base (sender)
        {
            Tutorial = tutorial;
        }

        public ITutorial Tutorial { get; private set; }
    }
}
