/*
 * Message on the bus that carries the production slot whose production was canceled.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionCanceledMessage : MessageBase
    {
        public IProductionSlot Slot { get; private set; }

        public ProductionCanceledMessage(object sender, IProductionSlot slot)
            : base(sender)
        {
            this.Slot = slot;
        }
    }
}
