/*
 * Message announcing a finished production along with the collected product amounts;
 * CollectProductsForSlotCommand publishes it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionFinishedMessage: MessageBase
    {
        public List<ProductChanged> ChangedProducts;
		
        public ProductionFinishedMessage(object sender, List<ProductChanged> changedProducts = null) : base(sender)
        {
            // A missing list becomes an empty one, so subscribers can iterate ChangedProducts
            // without a null check.
            if (changedProducts == null) changedProducts = new List<ProductChanged>();
            ChangedProducts = changedProducts;
        }
    }
}
