/*
 * Hint message carrying only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class AnimateHintMessage : MessageBase
    {
        public AnimateHintMessage(object sender) : base(sender){}
    }
}
