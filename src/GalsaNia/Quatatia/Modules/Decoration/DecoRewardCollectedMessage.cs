/*
 * A message that carries only its sender; CollectDecorationRewardCommand publishes it once a
 * collection is queued.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class DecoRewardCollectedMessage : MessageBase
    {
        public DecoRewardCollectedMessage(object sender)
            : base(sender)
        {
        }
    }
}
