/*
 * Holds serializable collect template data read through Newtonsoft.Json: VOCollectResult is one
 * product with its base quantity, and VOCollectInfo holds the results plus the working-place
 * settings that AnimalCollectModule scales by duration and working option.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using Newtonsoft.Json;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    [Serializable]
    public class VOCollectResult
    {
        public VOCollectResult()
        {
        }

        [JsonProperty("product_id")]
        public string ProductId { get; set; }

        /// <summary>
        /// Base amount; collecting multiplies it by DropBonus and the working option factor before
        /// rounding.
        /// </summary>
        public int Quantity { get; set; }
    }

    [Serializable]
    public class VOCollectInfo : IWorkingPlaceTemplate, IAccelerateable
    {
        public VOCollectInfo()
        {
        }

        public List<VOCollectResult> Results { get; set; }

        [JsonProperty("activity_types")]
        public List<ActivityType> ActivityTypes { get; set; }

        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }

        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }

        [JsonProperty("durability_loss_units")]
        public float DurabilityLossUnits { get; set; }

        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }

        /// <summary>
        /// The collect duration that feeds work time, durability, experience, pricing and working
        /// option calculations.
        /// </summary>
        public int Duration { get; set; }

        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }

        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }

        /// <summary>
        /// The JsonProperty attribute lets Newtonsoft.Json fill this value through its private
        /// setter.
        /// </summary>
        [JsonProperty("completion_price")]
        public float CompletionPrice { get; private set; }
    }
}
