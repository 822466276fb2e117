using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
    /// <summary>
    /// A skill as sent by employees.getPrototypeInfos: its id, the skill type that decides which
    /// skill class is built, the bonus each level adds and the highest level.
    /// </summary>
    public class VOSkillTemplate
    {
        private string _translation;

        [JsonProperty("_id")]
        public string _id;

        [JsonProperty("skill_type")]
        public SkillType skill_type;

        [JsonProperty("bonus_per_level")]
        public float bonus_per_level;

        [JsonProperty("max_level")]
        public int MaxLevel { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Looked up once and cached; the key is "skill_" + id + "_name".
        /// </summary>
        [JsonIgnore]
        public string Translation
        {
            get
            {
                if (_translation == null)
                {
                    _translation = Loca.Get("skill_" + Id + "_name");
                }
                return _translation;
            }
        }

        /// <summary>
        /// The generic description, shown before the first level is learned: the skill's text
        /// with the bonus of one level, e.g. "5%" for 0.05 per level.
        /// </summary>
        [JsonIgnore]
        public string DescriptionTranslation
        {
            get
            {
                return Loca.Get("skill_" + Id + "_description", new string[] { "percentage", (bonus_per_level * 100f) + "%" });
            }
        }
    }
}
