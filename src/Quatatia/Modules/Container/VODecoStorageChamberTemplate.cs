/*
 * Deco storage settings: the number of free slots and the base slot price; BuyDecoSlot scales
 * UnlockSlotPrice by the slots bought beyond InitialFreeSlots.
 */
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    [JsonObject]
    [System.Serializable]
    public class VODecoStorageChamberTemplate : VOContainerChamberTemplate
    {
        [JsonProperty("deco_slots_free")]
        public int InitialFreeSlots { get; set; }

        [JsonProperty("deco_slot_price")]
        public int UnlockSlotPrice { get; set; }
    }
}
