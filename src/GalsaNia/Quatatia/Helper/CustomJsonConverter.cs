/*
 * Newtonsoft converters that read Unix timestamps in seconds, given either as a numeric string or
 * as a number, and write them back as one integer. CompletionTimeConverter produces EpochTime
 * values and DateTimeFromUnixConverter produces UTC DateTime values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace GalsaNia.Quatatia.Helper
{
    public class CompletionTimeConverter : JsonConverter
    {
        public CompletionTimeConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((EpochTime)value).ToLong());
        }

        /// <summary>
        /// Strings that do not parse as a long, and any other token type such as null, yield null.
        /// The true flag adds the user manager's client-server time offset to every value read.
        /// Floats are rounded by Convert.ToInt64, so 12.5 becomes 12 and 13.5 becomes 14.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                long num = 0L;
                string s = (string)reader.Value;
                if (long.TryParse(s, out num))
                {
                    return new EpochTime(num, true);
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                return new EpochTime((long)reader.Value, true);
            }
            else if (reader.TokenType == JsonToken.Float)
            {
                return new EpochTime(Convert.ToInt64(reader.Value), true);
            }
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(EpochTime) == objectType;
        }
    }

    public class DateTimeFromUnixConverter : DateTimeConverterBase
    {
        public DateTimeFromUnixConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToUnixTime());
        }

        /// <summary>
        /// Unlike the EpochTime converter, float tokens are not accepted and no client-server
        /// offset is applied.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                long num = 0L;
                string s = (string)reader.Value;
                if (long.TryParse(s, out num))
                {
                    return num.FromUnixTime();
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                return ((long)reader.Value).FromUnixTime();
            }
            return null;
        }
    }
}
