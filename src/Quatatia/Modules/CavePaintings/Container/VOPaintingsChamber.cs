/*
 * Chamber data holding paintings, boxes and pending box ids, each mapped to its JSON key.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using Quatatia.Modules.CavePaintings.Boxes;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.Container;

namespace Quatatia.Modules.CavePaintings.Container
{
    [System.Serializable]
    [JsonObject]
    public class VOPaintingsChamber : VOContainerChamber
    {
            

        public VOPaintingsChamber()
        {
            
        }

        [JsonProperty("paintings")]
        public List<VOPainting> Paintings { get; set; }

        [JsonProperty("boxes")]
        public List<VOPaintingBox> Boxes { get; set; }

        [JsonProperty("pending_boxes")]
        public List<string> PendingBoxes { get; set; }

        /// <summary>
        /// Not serialized to JSON. PaintingsChamberModule reads it at construction, together with
        /// the user's EvoLevel, to decide whether to flag the chamber.
        /// </summary>
        [JsonIgnore]
        public bool FirstActionRequired { get; set; }

    }
}
