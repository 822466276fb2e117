/*
 * Bus message carrying the HintConfig to show. HintManager receives it in OnShowHint and defers it
 * during loading.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class ShowHintMessage : MessageBase
    {
        public ShowHintMessage(object sender, HintConfig config)
            : base(sender)
        {
            Config = config;
        }

        public HintConfig Config { get; private set; }
    }
}
