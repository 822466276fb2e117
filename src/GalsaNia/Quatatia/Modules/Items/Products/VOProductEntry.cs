/*
 * Serializable pair of product id and amount, with product_id mapped from JSON. ProductTemplate
 * resolves the id through IProductManager on first access and caches the result.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [Serializable]
    public class VOProductEntry
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        public int Amount { get; set; }

        private IProductTemplate _productTemplate;
        public IProductTemplate ProductTemplate
        {
            get
            {
                // Only a non-null lookup result is cached. A null result is looked up again on
                // every get.
                if (_productTemplate == null)
                {
                    _productTemplate = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductId);
                }
                return _productTemplate;
            }
        }
    }
}
