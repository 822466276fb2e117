/*
 * JSON-bound pair giving how many of a plan may be built from an evolution level on;
 * VOConstructionPlan.MaxCount sums these.
 */
using System;

using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Construction
{
    [Serializable]
    [JsonObject]
    public class ConstructionMaxCount
    {
        public ConstructionMaxCount()
        {
        }

        [JsonProperty("evolevel")]
        public int EvoLevel { get; set; }

        public int Count { get; set; }
    }
}
