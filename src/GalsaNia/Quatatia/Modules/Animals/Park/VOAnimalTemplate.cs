using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Animals.Feed;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Animals.Tame;

namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    /// <summary>
    /// Which of the optional infos is non-null decides which modules AnimalFactory attaches;
    /// CollectInfo only matters for animals in an enclosure, the others only for wild ones.
    /// </summary>
    [System.Serializable]
    public class VOAnimalTemplate : VOParkObjectTemplate
    {
        /// <summary>
        /// Animal hunt info - Optional.
        /// </summary>
        [JsonProperty("hunt_info")]
        public VOHuntInfo HuntInfo { get; set; }

        /// <summary>
        /// Animal tame info - Optional.
        /// </summary>
        [JsonProperty("tame_info")]
        public VOTameInfo TameInfo { get; set; }

        /// <summary>
        /// Animal feed info - Optional.
        /// </summary>
        [JsonProperty("feed_info")]
        public VOFeedInfo FeedInfo { get; set; }

        /// <summary>
        /// Animal loot info
        /// </summary>
        [JsonProperty("loot_info")]
        public VOLootInfo LootInfo { get; set; }

        /// <summary>
        /// Animal collect info
        /// </summary>
        [JsonProperty("collect_info")]
        public VOCollectInfo CollectInfo { get; set; }
    }
}
