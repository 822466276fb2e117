/*
 * Base Json.NET converter for reading only. A subclass chooses which concrete object to build by
 * looking at the raw JSON, and ordinary deserialization then fills that object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Helper
{
  public abstract class JsonCreationConverter<T> : JsonConverter
  {
    /// <summary>
    /// Receives the whole parsed object, so a subclass can inspect any field before deciding which
    /// instance to return.
    /// </summary>
    protected abstract T Create(Type objectType, JObject jObject);

    public override bool CanConvert(Type objectType)
    {
      return typeof(T).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      var jObject = JObject.Load(reader);
      T target = Create(objectType, jObject);
      // Populate fills the instance that Create returned, using the same serializer settings and a
      // fresh reader over the buffered JObject.
      serializer.Populate(jObject.CreateReader(), target);
      return target;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// False tells Json.NET not to use this converter when writing, so normal serialization never
    /// reaches WriteJson.
    /// </summary>
    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }
  }
}
