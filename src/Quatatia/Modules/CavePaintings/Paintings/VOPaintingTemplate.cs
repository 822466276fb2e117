/*
 * JSON shape of a painting template: its evolution level, theme, part templates, completion
 * rewards and part price.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using Quatatia.Modules.CavePaintings.PaintingParts;

namespace Quatatia.Modules.CavePaintings.Paintings
{
    public class VOPaintingTemplate
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("evolevel")]
        public int EvoLevel { get; set; }

        [JsonProperty("theme")]
        public PaintingThemes Theme { get; set; }

        [JsonProperty("parts")]
        public List<VOPaintingPartTemplate> Parts { get; set; }

        [JsonProperty("rewards")]
        public List<IReward> Rewards { get; set; }

        [JsonProperty("part_price")]
        public int PartPrice { get; set; }

        /// <summary>
        /// This is not read from JSON, so it is 0 after deserialization until code assigns it.
        /// </summary>
        [JsonIgnore]
        public int PaintingIndex { get; set; }

    }
}
