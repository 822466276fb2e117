/*
 * Holds the food types an animal-food product template provides, keyed under "product_id" in JSON.
 * ProductTemplate is ignored by the serializer, so only the id and the food types are written.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Feed
{
    public class VOAnimalFoodTemplate : IAnimalFoodTemplate, IProductTemplateExtension, IExtensionData
    {
        [JsonProperty("product_id")]
        public MongoId Id { get; set; }

        public List<string> FoodTypes { get; set; }

        [JsonIgnore]
        public IProductTemplate ProductTemplate { get; set; }
    }
}
