/*
 * Seed data read from JSON: growth duration, harvest results, durability loss, experience gain,
 * needed food, completion price, and the activity types, life phases and skills it accepts.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Agriculture
{
    public class VOSeedInfoTemplate : ISeedInfo
    {
        /// <summary>
        /// JsonIgnore keeps this out of deserialization, so it stays null until code assigns it.
        /// The seed views read it.
        /// </summary>
        [JsonIgnore]
        public IProductTemplate ProductTemplate { get; set; }
        [JsonProperty("product_id")]
        public MongoId Id { get; set; }
        [JsonProperty("growth_duration")]
        public int GrowthDuration { get; set; }
        /// <summary>
        /// HarvestResults and Skin have no JsonProperty, so Newtonsoft matches them by property
        /// name.
        /// </summary>
        public List<VOHarvestResult> HarvestResults { get; set; }
        public string Skin { get; set; }
        [JsonProperty("activity_types")]
        public List<ActivityType> ActivityTypes { get; set; }
        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }
        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }
        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }
        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }
        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }
        /// <summary>
        /// The private setter can still be filled because JsonProperty lets Newtonsoft use
        /// non-public setters.
        /// </summary>
        [JsonProperty("completion_price")]
        public float CompletionPrice { get; private set; }
    }
}
