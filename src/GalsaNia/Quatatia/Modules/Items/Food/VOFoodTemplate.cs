/*
 * Food data attached to a product template and built by FoodManager from template JSON. The rotten
 * and product template links are excluded from serialization and set at runtime.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public class VOFoodTemplate : IFoodTemplate, IProductTemplateExtension
    {
        [JsonProperty("food_value")]
        public float FoodValue { get; set; }
        [JsonProperty("product_id")]
        public MongoId Id { get; set; }
        public float Durability { get; set; }
        public float Spoilage { get; set; }

        [JsonProperty("rotten_identifier")]
        public MongoId RottenFoodId { get; set; }

        /// <summary>
        /// Fresh means a rotten counterpart was resolved; only fresh food is converted when its
        /// durability runs out.
        /// </summary>
        public bool IsFreshFood
        {
            get { return RottenProductTemplate != null; }
        }

        [JsonIgnore]
        public IProductTemplate RottenProductTemplate { get; set; }
        [JsonIgnore]
        public IProductTemplate ProductTemplate { get; set; }
    }
}
