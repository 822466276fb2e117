/*
 * JSON template for a material supplier. It adds quarry, click, move, charge, durability,
 * experience, mana and food values, plus allowed skills, life phases and products, to the common
 * park object template.
 */
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    [System.Serializable]
    [JsonObject]
    public class VOMaterialSupplierTemplate : VOParkObjectTemplate, IWorkingPlaceTemplate
    {
        [JsonProperty("quarry_duration")]
        public int QuarryDuration { get; set; }
        [JsonProperty("quarry_amount")]
        public int QuarryAmount { get; set; }
        [JsonProperty("clicks_needed")]
        public int ClicksNeeded { get; set; }
        [JsonProperty("click_duration")]
        public int ClickDuration { get; set; }
        [JsonProperty("move_price")]
        public int MovePrice { get; set; }
        [JsonProperty("respawn")]
        public bool Respawn { get; set; }
        [JsonProperty("movable")]
        public bool Movable { get; set; }
        [JsonProperty("charge_time")]
        public int ChargeTime { get; set; }
        [JsonProperty("durability_loss")]
        public float DurabilityLoss { get; set; }
        [JsonProperty("experience_gain")]
        public float ExperienceGain { get; set; }
        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET maps it by its member name.
        /// </summary>
        public int Evolevel { get; set; }
        [JsonProperty("needed_mana_per_quarry")]
        public int NeededManaPerQuarry { get; set; }
        [JsonProperty("needed_food")]
        public int NeededFood { get; set; }
        [JsonProperty("skill_types")]
        public List<SkillType> ValidSkills { get; set; }
        [JsonProperty("life_phases")]
        public List<uint> ValidLifePhases { get; set; }
        /// <summary>
        /// Also mapped by member name, since it has no JsonProperty attribute.
        /// </summary>
        public List<VOLoot> Products { get; set; }

        /// <summary>
        /// Flattens the activity types of all products in product order and keeps duplicates.
        /// SelectMany throws if Products is null.
        /// </summary>
        [JsonIgnore]
        public List<ActivityType> ActivityTypes
        {
            get { return Products.SelectMany(e => e.activity_types).ToList(); }
        }
    }
}
