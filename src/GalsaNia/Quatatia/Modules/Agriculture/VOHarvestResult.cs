/*
 * JSON entry naming a product id and the quantity of it a harvest yields.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Agriculture
{
    public class VOHarvestResult
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }
        public int Quantity { get; set; }
    }
}
