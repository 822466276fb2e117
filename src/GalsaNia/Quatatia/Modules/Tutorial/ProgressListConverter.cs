/*
 * Json.NET converter that creates a plain ProgressEntry for each object it reads, whatever that
 * object contains.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ProgressListConverter  : JsonCreationConverter<ProgressEntry>
    {
        protected override ProgressEntry Create(Type objectType, JObject jObject)
        {
           return new ProgressEntry();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null token returns null here and is not passed to the base converter.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
