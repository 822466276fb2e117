/*
 * Holds one product requirement: the product id (JSON key "product_id"), the quantity needed, and
 * an optional product template reference.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public class VOProductCostEntry : IProductCostEntry
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        public int Quantity { get; set; }

        public IProductTemplate Product { get; set; }
    }
}
