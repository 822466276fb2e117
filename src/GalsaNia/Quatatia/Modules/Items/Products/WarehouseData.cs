/*
 * Holds warehouse capacity and the stored products, read from max_space, space_bought and the
 * product list. The explicit interface property exposes the concrete VOUserProduct list as
 * IUserProduct through Cast, which throws if Products is null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class WarehouseData : IWarehouseData
    {
        [JsonProperty("max_space")]
        public int MaxSpace { get; set; }

        [JsonProperty("space_bought")]
        public int SpaceBought { get; set; }

        public List<VOUserProduct> Products { get; set; }

        [JsonIgnore]
        IEnumerable<IUserProduct> IWarehouseData.Products
        {
            get { return Products.Cast<IUserProduct>(); }
        }
    }
}
