/*
 * Sets up Newtonsoft Json.NET with a fixed list of custom converters and offers serialize,
 * deserialize and populate calls through IJsonConverter. The constructor builds the list once, and
 * every call passes it on. BoolConverter reads loosely written JSON booleans.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BoolConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue((bool)value);
    }

    /// <summary>
    /// Returns true for a JSON true, for an integer equal to 1 held as long, int or short, or for
    /// the string "1". Anything else, including 2, "true" and null, reads as false. Json.NET reads
    /// JSON integers as long.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return reader.Value is bool ? (bool)reader.Value : 
               reader.Value is long ? ((long)reader.Value == 1) :
               reader.Value is int ? ((int)reader.Value == 1) :
               reader.Value is short ? ((short)reader.Value == 1) :
               reader.Value is string ? (((string)reader.Value).ToString() == "1") : false;
    }

    /// <summary>
    /// Only non-nullable bool matches, so bool? values are not handled by this converter.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(bool);
    }
}

public class JsonDotNetConverter : IJsonConverter
{
	private List<JsonConverter> _customConverters;

    /// <summary>
    /// Json.NET uses the first converter in the list whose CanConvert accepts a type, so the order
    /// decides which one wins when two accept the same type.
    /// </summary>
    public JsonDotNetConverter()
    {
        _customConverters = new List<JsonConverter>();
        _customConverters.Add(new BoolConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Helper.CompletionTimeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Helper.DateTimeFromUnixConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Park.BuildingTypeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Tutorial.ProgressListConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Mongo.MongoIdConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Jobs.WorkingPlaceTypeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Items.Equipment.Tools.ActivityTypeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Upgrades.UpgradeTypeConverter());
        _customConverters.Add(new GalsaNia.Quatatia.Modules.Shop.ShopPriceConverter());
        _customConverters.Add(new Alvario.Stonies.Modules.TimeChallenge.TimeChallengeTemplateConverter());
        _customConverters.Add(new Alvario.Stonies.Modules.TimeChallenge.VOTimeChallengeConverter());
    }

    public T DeserializeObject<T>(string text)
    {
        return JsonConvert.DeserializeObject<T>(text, _customConverters.ToArray());
    }
    
    public string SerializeObject(object value)
    {
		return JsonConvert.SerializeObject(value, _customConverters.ToArray());
    }

    /// <summary>
    /// Fills an existing object from JSON. When replaceValues is false, Auto reuses existing nested
    /// objects and collections, so list items are added to the ones already there. When it is true,
    /// those objects and collections are replaced by new instances.
    /// </summary>
    public void PopulateObject(object data, string value, bool replaceValues = false)
    {
        JsonConvert.PopulateObject(
            value, 
            data,
            new JsonSerializerSettings { 
                Converters = _customConverters, 
                ObjectCreationHandling = replaceValues ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto 
            }
        );
    }
}
