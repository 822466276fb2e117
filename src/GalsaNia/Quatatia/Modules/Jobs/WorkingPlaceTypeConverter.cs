/*
 * Converts WorkingPlaceType to and from JSON strings. Writing uses ToString, and reading converts
 * the string with the type's explicit conversion from string. Only WorkingPlaceType is accepted,
 * and any non-string token reads as null.
 */
using System;
using GalsaNia.Quatatia.Modules.Employees;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class WorkingPlaceTypeConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
		{
			WorkingPlaceType type = (WorkingPlaceType)value;
			writer.WriteValue(type.ToString());
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.String)
			{
				string val = (string)reader.Value;
				// Relies on WorkingPlaceType's explicit conversion from string.
				return (WorkingPlaceType)val;
			}

			return null;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(WorkingPlaceType) == objectType;
		}

	}
}
