/*
 * Signals on the bus that tutorials are initialized, carrying only the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Messages
{
    public class TutorialsInitializedMessage : MessageBase
    {
        public TutorialsInitializedMessage(object sender) : base(sender)
        {
        }
    }
}
