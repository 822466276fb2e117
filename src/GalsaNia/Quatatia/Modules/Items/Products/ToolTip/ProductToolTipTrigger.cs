/*
 * Builds product tooltip configs and hides the tooltip when the mouse exits. An explicitly set
 * Product wins over the one shown by ProductImage.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip
{
    public class ProductToolTipTrigger : BaseToolTipTrigger
    {
        public ProductImage ProductImage;
        public IProductTemplate Product { get; set; }

        public ProductToolTipTrigger() : base()
        {
            HideOnMouseExit = true;
        }
        
        protected override IToolTipConfig CreateToolTipConfig()
        {
            if (Product != null)
            {
                return new ProductToolTipConfig(Product, this);
            } else if (ProductImage != null && ProductImage.Product != null)
            {
                return new ProductToolTipConfig(ProductImage.Product, this);
            }

            // With neither a Product nor an image product available, no config is returned.
            return null;
        }
    }
}
