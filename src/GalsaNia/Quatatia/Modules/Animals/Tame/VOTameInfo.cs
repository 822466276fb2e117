/*
 * Tame settings for an animal template, deserialized with Newtonsoft.Json and used by TameModule
 * as its working-place template.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    [System.Serializable]
    public class VOTameInfo : IWorkingPlaceTemplate, Alvario.IAccelerateable
    {
        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }

        [JsonProperty("activity_types")]
        public List<ActivityType> ActivityTypes { get; set; }

        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }

        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }

        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }

        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }

        /// <summary>
        /// duration, required_space and max_roommates have no JsonProperty attribute, so Json.NET
        /// matches them by property name. TameModule passes duration to
        /// WorkingPlace.UpdateWorkTime.
        /// </summary>
        public int duration { get; set; }

        public int required_space { get; set; }

        [JsonProperty("completion_price")]
        public float CompletionPrice { get; set; }

        public int max_roommates { get; set; }
    }
}
