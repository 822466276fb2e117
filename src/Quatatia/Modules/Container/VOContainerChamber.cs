/*
 * Base chamber data bound to the chamber_id, container_instance_id and type keys;
 * VOContainerChamberConverter falls back to this class for unmatched type strings.
 */
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    public class VOContainerChamber : IContainerChamber
    {
        [JsonProperty("chamber_id")]
        public string Id { get; set; }

        [JsonProperty("container_instance_id")]
        public string ContainerInstanceId { get; set; }

        [JsonProperty("type")]
        public ContainerChamberType Type { get; set; }
    }
}
