/*
 * Defines one potion effect read from product JSON: its type, amount, mode, group and target
 * lists. The converter builds it property by property from a JSON object, mapping the type and
 * mode strings to enum values and copying the target arrays into new lists.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    /// <summary>
    /// Amount is used as a flat value in Absolute mode and as a percentage in Relative mode by the
    /// potion commands.
    /// </summary>
    public class VOPotionEffect : IPotionEffect
    {
        [JsonProperty("type")]
        public PotionEffectType Type { get; set; }
        [JsonProperty("amount")]
        public float Amount { get; set; }
        [JsonProperty("mode")]
        public PotionMode Mode { get; set; }
        [JsonProperty("group")]
        public string Group { get; set; }
        [JsonProperty("valid_targets")]
        public List<string> ValidTargets { get; set; }
        [JsonProperty("explicit_targets")]
        public List<string> ExplicitTargets { get; set; }

    }

    internal class VOPotionEffectConverter : JsonCreationConverter<VOPotionEffect>
    {
        /// <summary>
        /// Loads the whole JSON object at the reader's position and builds the effect from it; the
        /// existing value is ignored.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            var target = Create(objectType, jObject);
            return target;
        }

        /// <summary>
        /// Properties with other names are ignored, and absent properties keep their defaults, so
        /// missing target arrays stay null and a missing amount stays 0.
        /// </summary>
        protected override VOPotionEffect Create(Type objectType, JObject jObject)
        {
            VOPotionEffect ret = new VOPotionEffect();

            foreach (var propertie in jObject.Properties())
            {
                if (propertie.Name == "amount")
                {
                    // Parsed as a float to match Amount, so fractional amounts are kept.
                    ret.Amount = propertie.Value.Value<float>();
                }
                else if (propertie.Name == "valid_targets")
                {
                    ret.ValidTargets = new List<string>();
                    foreach (string target in propertie.Value.Values<string>())
                    {
                        ret.ValidTargets.Add(target);
                    }
                }
                else if (propertie.Name == "explicit_targets")
                {
                    ret.ExplicitTargets = new List<string>();
                    foreach (string target in propertie.Value.Values<string>())
                    {
                        ret.ExplicitTargets.Add(target);
                    }
                }
                else if (propertie.Name == "type")
                {
                    // Concatenating with an empty string turns the token into its text.
                    // Unrecognised type strings leave Type at its default enum value, and the same
                    // holds for mode below.
                    switch (propertie.Value + "")
                    {
                        case "energy":
                            ret.Type = PotionEffectType.Energy;
                            break;
                        case "time_skip":
                            ret.Type = PotionEffectType.TimeSkip;
                            break;
                        case "output":
                            ret.Type = PotionEffectType.Output;
                            break;
                    }
                }
                else if (propertie.Name == "mode")
                {
                    switch (propertie.Value + "")
                    {
                        case "absolute":
                            ret.Mode = PotionMode.Absolute;
                            break;
                        case "relative":
                            ret.Mode = PotionMode.Relative;
                            break;
                    }
                }
                else if (propertie.Name == "group")
                {
                    // The group is kept as plain text, with no lookup.
                    var conversionIdString = propertie.Value + "";
                    ret.Group = conversionIdString;
                }
            }

            return ret;
        }


    }
}
