/*
 * Container configuration: how many can be built, the minimum evo level and the chamber templates.
 * Json.NET cannot construct those interface-typed entries on its own;
 * VOContainerChamberTemplateConverter builds them by type.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    [JsonObject]
    [System.Serializable]
    public class VOContainerTemplate : VOParkObjectTemplate
    {
        [JsonProperty("max_count")]
        public int MaxCount{ get; set; }

        [JsonProperty("chambers")]
        public List<IContainerChamberTemplate> Chambers { get; set; }

        [JsonProperty("min_evolevel")]
        public int MinEvolevel{ get; set; }
    }
}
