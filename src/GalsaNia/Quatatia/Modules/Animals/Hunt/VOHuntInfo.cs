/*
 * Holds an animal's hunting template as read from JSON: the activities and skills it accepts, its
 * life phases, and what a hunt costs in durability and food and gives in experience. Snake-case
 * JSON keys map to properties through JsonProperty, while Chance and charge_decay bind by their
 * own names. AnimalDataProvider compares ActivityTypes with weapon activities to decide on
 * highlighting.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    [Serializable]
    public class VOHuntInfo : IWorkingPlaceTemplate
    {
        public float Chance { get; set; }

        public float charge_decay { get; set; }


        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }

        [JsonProperty("activity_types")]
        public List<ActivityType> ActivityTypes { get; set; }

        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }

        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }

        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }

        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }

        public VOHuntInfo()
        {
        }
    }
}
