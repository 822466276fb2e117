/*
 * A message that carries the time-skip decoration whose skip was just used;
 * CollectTimeSkipDecorationRewardCommand publishes it after the use count goes up.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Decoration.Scripts;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class TimeskipUsedMessage : MessageBase
    {
        public TimeSkipDecoDataProvider Deco;

        public TimeskipUsedMessage(object sender, TimeSkipDecoDataProvider dataProvider) : base(sender)
        {
            Deco = dataProvider;
        }
    }
}
