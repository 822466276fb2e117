/*
 * Carries the product changes from a material supplier harvest over the message bus, with the
 * sender passed to MessageBase.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class MaterialSupplierHarvestedMessage : MessageBase
    {
        public MaterialSupplierHarvestedMessage(object sender, List<ProductChanged> changedProducts) : base (sender)
        {
            ChangedProducts = changedProducts;
        }

        public List<ProductChanged> ChangedProducts { get; set; }
    }

}
