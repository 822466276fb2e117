/*
 * Represents one product a user owns: its product id, its count and the template it refers to. The
 * converter reads JSON token by token rather than loading an object. product_id and count fill the
 * typed fields, and every other scalar is stored in ExtensionInfoToken under the property name
 * last seen. Repeated values for one name, such as array elements, are merged into a JArray.
 * AddExtensionData links each attached extension back to this product.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [JsonConverter(typeof(VOUserProductConverter))]
    public class VOUserProduct : AbstractExtensionDataProvider<IUserProductExtension>, IUserProduct
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }
        public int Count { get; set; }
        public IProductTemplate ProductTemplate { get; set; }

        [JsonIgnore]
        public JObject ExtensionInfoToken
            = new JObject();

        public override void AddExtensionData(IUserProductExtension data)
        {
            if (data == null)
                return;
            // Null extensions are skipped; any other extension gets this product as its owner
            // before it is stored.
            data.UserProduct = this;
            base.AddExtensionData(data);
        }
    }

    class VOUserProductConverter : JsonCreationConverter<VOUserProduct>
    {
        protected override VOUserProduct Create(Type objectType, JObject jObject)
        {
            return new VOUserProduct();
        }

        /// <summary>
        /// Scalars are read until the EndObject that closes this object. Array or object start
        /// tokens carry no value, so they are skipped.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            VOUserProduct obj = new VOUserProduct();
            string currentPropertyName = string.Empty;
            // This is the depth of the StartObject the reader is on when called. An EndObject at
            // this depth or shallower closes this object, while deeper EndObjects belong to nested
            // objects.
            int startDepth = reader.Depth;

            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    // The name is kept until the next PropertyName. Array elements are therefore
                    // filed under the property holding the array.
                    if (reader.TokenType == JsonToken.PropertyName)
                        currentPropertyName = reader.Value.ToString();

                    if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Boolean || reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.Null || reader.TokenType == JsonToken.Float)
                    {
                        if (currentPropertyName == "product_id")
                            obj.ProductId = reader.Value.ToString();
                        else if (currentPropertyName == "count")
                            obj.Count = int.Parse(reader.Value.ToString());
                        else
                            AddExtension(obj.ExtensionInfoToken, currentPropertyName, reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject && reader.Depth <= startDepth)
                    break;
            }

            return obj;
        }

        private void AddExtension(JObject jObject, string currentProperty, object value)
        {
            // The first value for a name is stored as it is, a second value turns the entry into a
            // JArray of both, and later values are appended. For example, tags [a, b, c] ends up
            // as [a, b, c], while a single tag a stays a plain value.
            if (jObject[currentProperty] != null)
            {
                JToken obj = jObject[currentProperty];
                if (obj is JArray)
                    (obj as JArray).Add(new JValue(value));
                else
                {
                    JArray arr = new JArray();
                    arr.Add(obj);
                    arr.Add(new JValue(value));
                    jObject[currentProperty] = arr;
                }
            }
            else
                jObject[currentProperty] = new JValue(value);
        }
    }
}
