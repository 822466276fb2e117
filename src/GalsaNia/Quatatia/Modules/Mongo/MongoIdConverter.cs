/*
 * Lets Newtonsoft.Json write a MongoId as its bare string and read one back from a string, an
 * integer, or an object with a "$id" or "$oid" member; any other token reads as null.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Mongo {
	public class MongoIdConverter : JsonConverter {
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			writer.WriteValue(((MongoId) value).Value);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.String) {
				var str = (string) reader.Value;
				var mongo = (MongoId) str;
				return mongo;
			}
			else if (reader.TokenType == JsonToken.Integer) {
				var str = reader.Value.ToString();
				var mongo = (MongoId) str;
				return mongo;
			}
			else if (reader.TokenType == JsonToken.StartObject) {
				MongoId id = null;

				var propertyName = string.Empty;
				// Reads until the object's end. A string or integer after a "$id" or "$oid"
				// property becomes the id, and a later match replaces an earlier one. EndObject is
				// checked outside the Value test because it carries no value.
				while (reader.Read()) {

					if (reader.Value != null) {
						if (reader.TokenType == JsonToken.PropertyName) {
							propertyName = reader.Value.ToString();
						}

						if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Integer) {
							if (propertyName == "$id") id = new MongoId(reader.Value.ToString());

							if (propertyName == "$oid") id = new MongoId(reader.Value.ToString());
						}
					}

					if (reader.TokenType == JsonToken.EndObject) {
						return id;
					}
				}
			}

			return null;
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(MongoId);
		}
	}
}
