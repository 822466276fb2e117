/*
 * Reads and writes SkillType as a JSON string: writing uses TypeString, and reading passes a
 * string through SkillType's explicit string conversion. A JSON null reads as SkillType.NONE, and
 * any other token reads as null. CanConvert accepts exactly SkillType, not derived types.
 */
using Newtonsoft.Json;
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
    public class SkillTypeConverter : JsonConverter
    {
        #region Public functions

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((SkillType)value).TypeString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if(reader.TokenType == JsonToken.String)
            {
                string s = (string)reader.Value;
                return (SkillType)s;
            }
            else if(reader.TokenType == JsonToken.Null)
            {
                return SkillType.NONE;
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(SkillType) == objectType;
        }

        #endregion
    }
}
