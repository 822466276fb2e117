/*
 * Requests that a hint be hidden, identified by its type string such as "help_friend". Expired
 * defaults to false.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HideHintMessage : MessageBase
    {
        public HideHintMessage(object sender, string hintType, bool expired = false)
            : base(sender)
        {
            HintType = hintType;
            Expired = expired;
        }

        public string HintType { get; private set; }
        public readonly bool Expired;
    }
}
