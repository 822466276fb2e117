/*
 * Describes a decoration type as loaded from JSON: its kind, how many may be placed, its charge
 * time, its possible rewards, whether the timer may be bought off and the maximum number of skips.
 * The converter reads the template by hand, token by token, rather than through the JsonProperty
 * mappings. It fills only some of these members.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    [Serializable]
    [JsonObject]
    public class VODecorationTemplate : VOParkObjectTemplate
    {
        public VODecorationTemplate()
        {
        }

        [JsonProperty("decoration_type")]
        public DecorationType DecorationType { get; set; }

        [JsonProperty("max_count")]
        public int MaxCount { get; set; }

        [JsonProperty("charge_time")]
        public int ChargeTime { get; set; }

        [JsonProperty("possible_rewards")]
        public List<VOReward> PossibleRewards { get; set; }

        [JsonProperty("may_accelerate")]
        public bool MayAccelerate { get; set; }

        [JsonProperty("max_skips")]
        public int MaxSkips { get; set; }
    }

    public class VODecorationTemplateConverter : JsonCreationConverter<VODecorationTemplate>
    {
        protected override VODecorationTemplate Create(Type objectType, JObject jObject)
        {
            return new VODecorationTemplate();
        }

        /// <summary>
        /// Walks the tokens from the template's start, remembering the latest property name at any
        /// depth as the key. The next string or integer value is then applied to the matching
        /// member. Only _id, construction_plan_id, max_count, charge_time and max_skips are read,
        /// so the other members keep their defaults. For {"_id": 7, "max_count": 3} the result has
        /// id "7" and MaxCount 3.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            VODecorationTemplate deco = new VODecorationTemplate();

            string key = string.Empty;
            // The depth of the template's opening token. Nested objects close at a deeper level,
            // so only the template's own EndObject matches this depth.
            int startDepth = reader.Depth;

            while (reader.Read())
            {
                // Structural tokens such as StartObject and EndObject carry no value, so the key
                // and value checks only see property names and primitives.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        key = reader.Value.ToString();
                    }

                    if (reader.TokenType == JsonToken.String)
                    {
                        // _id is accepted as either a string or an integer and is stored as a
                        // MongoId built from its text.
                        if (key == "_id")
                        {
                            deco.id = (MongoId)reader.Value.ToString();
                        }
                        else if (key == "construction_plan_id")
                        {
                            deco.construction_plan_id = reader.Value.ToString();
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        if (key == "_id")
                        {
                            deco.id = (MongoId)reader.Value.ToString();
                        }
                        else if (key == "max_count")
                        {
                            // Integer tokens are parsed from their text, so a value outside the
                            // int range makes int.Parse throw.
                            deco.MaxCount = int.Parse(reader.Value.ToString());
                        }
                        else if (key == "charge_time")
                        {
                            deco.ChargeTime = int.Parse(reader.Value.ToString());
                        }
                        else if (key == "max_skips")
                        {
                            deco.MaxSkips = int.Parse(reader.Value.ToString());
                        }
                    }
                }

                // Reading stops at the EndObject token that closes the template object.
                if (reader.TokenType == JsonToken.EndObject && reader.Depth == startDepth)
                {
                    break;
                }
            }

            // If the input ends before the closing token, whatever was read so far is returned.
            return deco;
        }
    }
}
