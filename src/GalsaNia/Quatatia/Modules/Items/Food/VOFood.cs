/*
 * Per-product food state. Only ProductId and Durability are serialized; Template and UserProduct
 * are runtime links that FoodManager fills in after loading or creation.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public class VOFood : IFood, IUserProductExtension
    {
        public MongoId ProductId { get; set; }
        public float Durability { get; set; }

        [JsonIgnore]
        public IFoodTemplate Template { get; set; }
        [JsonIgnore]
        public IUserProduct UserProduct { get; set; }

    }
}
