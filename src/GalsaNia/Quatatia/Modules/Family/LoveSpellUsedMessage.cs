/*
 * Message with only a sender, published after the love spell starts a family.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Family
{
    public class LoveSpellUsedMessage : MessageBase
    {
        public LoveSpellUsedMessage(object sender)
            : base(sender)
        {
        }
    }
}
