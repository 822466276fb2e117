/*
 * Describes an animal's loot job as deserialised from JSON: its duration, durability and
 * experience values, food need, completion price, and a list of loot entries, each with a product
 * id, an amount and the activities it requires. LootProvider reads durations, amounts and required
 * activities from it, and the payment manager receives it when pricing acceleration.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    [Serializable]
    public class VOLootInfo : IWorkingPlaceTemplate, IAccelerateable
    {
        /// <summary>
        /// Built fresh on each read by concatenating every loot entry's activity list, so
        /// duplicates are kept and the order follows Loot.
        /// </summary>
        public List<ActivityType> ActivityTypes {
            get {
                var activities = new List<ActivityType>();
                foreach (var voLoot in Loot) {
                    activities.AddRange(voLoot.activity_types);
                }
                return activities;
            }
        }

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

        [JsonProperty("loot_duration")]
        public int LootDuration { get; set; }

        public List<VOLoot> Loot { get; set; }

        /// <summary>
        /// Throws NullReferenceException if no entry has this product id, since Find then returns
        /// null.
        /// </summary>
        public IEnumerable<ActivityType> GetRequiredActivitiesForLoot(string loot) {
            return Loot.Find(e => e.product_id == loot).activity_types;
        }

        [JsonProperty("completion_price")]
        public float CompletionPrice { get; private set; }
    }

    [Serializable]
    public class VOLoot
    {
        public List<ActivityType>                       activity_types;
        public string                                   product_id;
        public int                                      amount;
        public IProductTemplate ProductTemplate;
    }
}
