/*
 * Holds a product template read from JSON, together with its localized texts. The custom converter
 * walks the JSON properties and maps _id, categories, skin, product_value and evolevel onto typed
 * properties. Every other property is copied into ExtensionInfoToken. Extensions attached later
 * through AddExtensionData get a back reference to this template. The two translation properties
 * look up their text on first read and cache it.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [JsonConverter(typeof(VOProductTemplateConverter))]
    public class VOProductTemplate : AbstractExtensionDataProvider<IProductTemplateExtension>, IProductTemplate, IAccelerateable
    {
        public const string ICON_MATERIAL_MISSING = "icon_missing_materials";

        /// <summary>
        /// Holds the JSON properties the converter did not map, so extension handlers can read
        /// them.
        /// </summary>
        [JsonIgnore]
        public JObject ExtensionInfoToken
            = new JObject();
        private string _translation;
        private string _descriptionTranslation;

        public MongoId Id { get; set; }

        public List<ProductCategory> Categories { get; set; }

        public string Skin { get; set; }

        public int EvoLevel { get; set; }

        public float Price { get; set; }

        /// <summary>
        /// Null extensions are ignored. Any other extension gets this template as its owner before
        /// the base class stores it.
        /// </summary>
        public override void AddExtensionData(IProductTemplateExtension data)
        {
            if (data == null)
                return;
            data.ProductTemplate = this;
            base.AddExtensionData(data);
        }

        public string Translation
        {
            get
            {
                // Once a non-null text is cached it is returned on every later read without
                // another lookup; the key is product_<id>_product_name.
                if (_translation == null)
                    _translation = Loca.Get("product_" + (string)Id + "_product_name");
                return _translation;
            }
        }

        public string DescriptionTranslation
        {
            get
            {
                // Cached in the same way, under the key product_<id>_info_text.
                if (_descriptionTranslation == null)
                    _descriptionTranslation = Loca.Get("product_" + (string)Id + "_info_text");
                return _descriptionTranslation;
            }
        }

        /// <summary>
        /// The acceleration cost is the product price itself.
        /// </summary>
        public float CompletionPrice
        {
            get { return Price; }
        }
    }

    class VOProductTemplateConverter
        : GalsaNia.Quatatia.Helper.JsonCreationConverter<VOProductTemplate>
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is loaded and handed to Create; existingValue is ignored and a new
            // template is always returned.
            JObject jObject = JObject.Load(reader);
            VOProductTemplate obj = Create(objectType, jObject);
            return obj;
        }

        protected override VOProductTemplate Create(Type objectType, JObject jObject)
        {
            VOProductTemplate obj = new VOProductTemplate();
            foreach (JProperty property in jObject.Properties())
            {
                if (property.Name == "_id")
                {
                    obj.Id = (MongoId)property.Value.ToString();
                    continue;
                }
                if (property.Name == "categories")
                {
                    // Replaces any earlier list, and each string entry becomes one
                    // ProductCategory.
                    obj.Categories = new List<ProductCategory>();
                    foreach (String category in property.Value.Values<string>())
                        obj.Categories.Add(GalsaNia.Core.Util.EnumConverter<ProductCategory>.Convert(category, true));
                    continue;
                }

                if (property.Name == "skin")
                {
                    // Prefixes the folder, so a skin value of bench becomes Products/bench.
                    obj.Skin = "Products/" + property.Value;
                    continue;
                }
                if (property.Name == "product_value")
                {
                    // A missing or JSON-null value gives a price of 0; otherwise the value's text
                    // is parsed as a float, so 12.5 gives 12.5.
                    obj.Price = property.Value != null && property.Value.Type != JTokenType.Null ? float.Parse(property.Value.ToString()) : 0;
                    continue;
                }
                if (property.Name=="evolevel")
                {
                    // The level's text is parsed as an int, so a null or non-numeric value throws.
                    obj.EvoLevel = int.Parse(property.Value.ToString());
                    continue;
                }

                
                // Any other key, including nested objects, is kept for extension handlers.
                obj.ExtensionInfoToken.Add(property);
            }
            return obj;
        }
    }
}
