/*
 * Deco storage chamber data: the stored decorations, one entry per copy, and the current slot
 * count, which sets BuyDecoSlot's price and the window's empty-slot padding.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    [JsonObject]
    [System.Serializable]
    public class VODecoStorageChamber : VOContainerChamber
    {
        [JsonProperty("decorations")]
        public List<VOChamberDeco> Decorations { get; set; }

        [JsonProperty("deco_slots_max")]
        public int MaxSlots { get; set; }
    }
}
