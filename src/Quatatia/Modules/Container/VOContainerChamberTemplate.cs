/*
 * Configures one chamber in a container template: its id, its type, the minimum evo level and a
 * locked flag, each bound from the matching JSON key.
 */
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    [JsonObject]
    [System.Serializable]
    public class VOContainerChamberTemplate : IContainerChamberTemplate
    {
        [JsonProperty("chamber_id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public ContainerChamberType Type { get; set; }

        [JsonProperty("min_evolevel")]
        public int MinEvoLevel { get; set; }

        [JsonProperty("locked")]
        public bool Locked { get; set; }
    }
}
