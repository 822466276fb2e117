/*
 * Experience level entry deserialized from JSON: level number, experience amount, the experience
 * points it adds when reached, and a life phase.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Experience
{
    public class ExperienceLevelInfo : IExperienceLevelInfo
    {
        [JsonProperty("level")]
        public uint Level { get; set; }
        [JsonProperty("experience")]
        public ulong Experience { get; set; }
        [JsonProperty("experience_points")]
        public uint ExperiencePoints { get; set; }
        [JsonProperty("life_phase")]
        public uint LifePhase { get; set; }
    }
}
