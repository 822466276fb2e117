/*
 * Message carrying the production slot that was started, together with the sender passed to
 * MessageBase. The slot is set once, in the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionStartedMessage : MessageBase
    {
        public ProductionStartedMessage(object sender, IProductionSlot slot) : base(sender)
        {
            Slot = slot;
        }

        public IProductionSlot Slot
        {
            get; private set;
        }
    }
}
