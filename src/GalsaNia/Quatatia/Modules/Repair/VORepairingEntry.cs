/*
 * One product cost of a repairing: the product, its quantity and the owning repairing, which
 * VORepairing.Sources sets when entries are assigned.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Repair
{
    public class VORepairingEntry : IRepairingEntry
    {
        public VORepairingEntry()
        {
        }

        [JsonProperty("product_id")]
        public string ProductId { get; set; }
        public int Quantity { get; set; }
        public IProductTemplate Product { get; set; }

        public IRepairing Repairing { get; set; }
    }
}
