/*
 * Experience state deserialized from JSON; Level has no JsonProperty name and is recalculated by
 * ExperienceModule from the level provider.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Experience
{
    public class VOExperience : IExperienceInfo
    {
        [JsonProperty("current")]
        public ulong Current { get; set; }
        [JsonProperty("max")]
        public ulong Max { get; set; }
        [JsonProperty("points")]
        public ulong Points { get; set; }
        [JsonProperty("points_total")]
        public ulong PointsTotal { get; set; }
        [JsonProperty("bonus_factor")]
        public float BonusFactor { get; set; }
        public uint Level { get; set; }
    }
}
