/*
 * Lets a Hashtable of string keys and string values be read from JSON through Json.NET. The
 * attribute on the class routes deserialization to the converter below. The converter loads a JSON
 * object into a JObject and copies each property into a new table, and any other token yields an
 * empty table. The serialization constructor keeps binary deserialization of the Hashtable base
 * working.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Services
{
    using System;
    using System.Collections;
    using System.Runtime.Serialization;

    [Serializable]
    [JsonConverter(typeof(AnnoyingIosHashtableConverter))]
    public class AnnoyingIosHashtable : Hashtable
    {
        public AnnoyingIosHashtable()
        {
        }

        public AnnoyingIosHashtable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    internal class AnnoyingIosHashtableConverter : GalsaNia.Quatatia.Helper.JsonCreationConverter<AnnoyingIosHashtable>
    {
        public AnnoyingIosHashtableConverter()
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                // For an array or constructor, the reader is moved to its matching end token so
                // the caller resumes after the whole value; a scalar token is already complete and
                // is left where it is.
                var startDepth = reader.Depth;
                var isContainer = reader.TokenType == JsonToken.StartArray || reader.TokenType == JsonToken.StartConstructor;

                while (isContainer && reader.Read() && reader.Depth > startDepth)
                {
                }

                return new AnnoyingIosHashtable();
            }

            var jObject = JObject.Load(reader);
            var target = Create(objectType, jObject);
            return target;
        }

        protected override AnnoyingIosHashtable Create(Type objectType, JObject jObject)
        {
            var hashtable = new AnnoyingIosHashtable();

            if (jObject.Count == 0)
                return hashtable;

            // Every value is stored as the string from JToken.ToString, so a nested object or
            // array is kept as its JSON text rather than becoming a table.
            foreach (var kvp in jObject.Properties())
                hashtable.Add(kvp.Name, kvp.Value.ToString());
            return hashtable;
        }
    }
}
