/*
 * Gives a task the icon of one product: it keeps the product id and looks the sprite up through
 * ProductUtils on each GetIcon call.
 */
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    public class ProductTaskIconProvider : ITaskIconProvider
    {
        private string _productId;

        public ProductTaskIconProvider(string productId)
        {
            _productId = productId;
        }

        public Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(_productId);
        }
    }
}
