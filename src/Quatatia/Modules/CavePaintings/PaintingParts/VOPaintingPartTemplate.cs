/*
 * JSON shape of a part template: its id, rarity, grid position and the rewards given when the part
 * is recycled.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Quatatia.Modules.CavePaintings.PaintingParts
{
    public class VOPaintingPartTemplate
    {
        [JsonProperty("part_id")]
        public string Id { get; set; }

        [JsonProperty("rarity")]
        public int Rarity { get; set; }

        [JsonProperty("x")]
        public int XPos { get; set; }

        /// <summary>
        /// Maps the "y" key; unlike XPos, the name starts lowercase.
        /// </summary>
        [JsonProperty("y")]
        public int yPos { get; set; }

        [JsonProperty("recycle_rewards")]
        public List<IReward> RecycleRewards { get; set; }
    }
}
