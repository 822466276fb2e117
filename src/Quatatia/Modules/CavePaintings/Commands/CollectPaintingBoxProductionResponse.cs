/*
 * Response body listing part ids, read from the JSON key part_ids.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using System.Collections.Generic;
using Quatatia.Modules.CavePaintings.Boxes;

namespace Quatatia.Modules.CavePaintings.Commands
{
    public class CollectPaintingBoxProductionResponse
    {
        public CollectPaintingBoxProductionResponse()
        {
        }

        [JsonProperty("part_ids")]
        public List<string> PartIds { get; set; }
    }
}
