/*
 * Serialises ActivityType to and from JSON as a string. Writing emits the value's TypeString, and
 * reading a string token converts it through ActivityType's explicit string conversion. A JSON
 * null becomes ActivityType.NONE, and any other token kind reads as null.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools{
    public class ActivityTypeConverter : JsonConverter
    {
        public ActivityTypeConverter ()
        {}

        #region implemented abstracts from JsonConverter
        public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((ActivityType)value).TypeString);
        }

        public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                string type = (string)reader.Value;
                // Uses the explicit string-to-ActivityType conversion that ActivityType defines.
                return (ActivityType)type;
            }
            else if (reader.TokenType == JsonToken.Null)
            {
                return ActivityType.NONE;
            }
            // Numbers, objects, arrays and other token kinds give null rather than an error.
            return null;
        }

        public override bool CanConvert (Type objectType)
        {
            // Matches only the exact ActivityType type, not derived types.
            return typeof(ActivityType) == objectType;
        }
        #endregion
    }
}
