// Part of the Unity engine stand-in: JsonUtility over the fields that Unity serializes (public or [SerializeField]).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					WriteObject(writer, obj, 0);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			var target = Cloner.CreateInstance(type);
			FromJsonOverwrite(json, target);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrWhiteSpace(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			try
			{
				using (var doc = JsonDocument.Parse(json, Options))
					ReadInto(doc.RootElement, objectToOverwrite, 0);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
		{
			writer.WriteStartObject();
			if (depth <= 10)
				foreach (var f in Cloner.SerializedFields(obj.GetType()))
				{
					writer.WritePropertyName(f.Name);
					WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
				}
			writer.WriteEndObject();
		}

		private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", Object.IsAlive((Object)value) ? ((Object)value).GetInstanceID() : 0);
				writer.WriteEndObject();
			}
			else if (type == typeof(string)) writer.WriteStringValue((string)value ?? string.Empty);
			else if (type == typeof(bool)) writer.WriteBooleanValue((bool)value);
			else if (type.IsEnum) writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (type == typeof(float)) writer.WriteNumberValue((float)value);
			else if (type == typeof(double)) writer.WriteNumberValue((double)value);
			else if (type == typeof(ulong)) writer.WriteNumberValue((ulong)value);
			else if (type.IsPrimitive) writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (type.IsArray || Cloner.IsList(type))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				writer.WriteStartArray();
				if (value != null)
					foreach (var item in (IEnumerable)value)
						WriteValue(writer, item, elementType, depth + 1);
				writer.WriteEndArray();
			}
			else if (value == null)
			{
				writer.WriteStartObject();
				writer.WriteEndObject();
			}
			else WriteObject(writer, value, depth + 1);
		}

		private static void ReadInto(JsonElement element, object target, int depth)
		{
			if (element.ValueKind != JsonValueKind.Object || depth > 10) return;
			foreach (var f in Cloner.SerializedFields(target.GetType()))
			{
				JsonElement property;
				if (!element.TryGetProperty(f.Name, out property)) continue;
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(target, ReadValue(property, f.FieldType, f.GetValue(target), depth));
			}
		}

		private static object ReadValue(JsonElement e, Type type, object existing, int depth)
		{
			if (type == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
			if (type == typeof(bool))
				return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.String && string.Equals(e.GetString(), "true", StringComparison.OrdinalIgnoreCase));
			if (type.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString(), true);
				return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, e.GetInt64()) : Activator.CreateInstance(type);
			}
			if (type.IsPrimitive)
			{
				if (e.ValueKind == JsonValueKind.Number) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(double.Parse(e.GetString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
				return Activator.CreateInstance(type);
			}
			if (type.IsArray || Cloner.IsList(type))
			{
				var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(elementType));
				if (e.ValueKind == JsonValueKind.Array)
					foreach (var item in e.EnumerateArray())
						list.Add(ReadValue(item, elementType, null, depth + 1));
				if (!type.IsArray) return list;
				var array = Array.CreateInstance(elementType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			var target = existing ?? Cloner.CreateInstance(type);
			ReadInto(e, target, depth + 1);
			return target;
		}
	}
}
