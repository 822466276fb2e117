/*
 * Describes a repair slot template read from JSON; RepairWindow uses its maximum and initially
 * unlocked equipment slot counts to choose which locked slot to unlock.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Repair
{
    [Serializable]
    [JsonObject]
    public class VORepairSlotTemplate
    {
        public VORepairSlotTemplate()
        {
        }

        public int Id { get; set; }
        public bool Locked { get; set; }
        public VOPrice Price { get; set; }
        [JsonProperty("max_product_slots")]
        public int MaxEquipmentSlots { get; set; }
        [JsonProperty("initial_unlocked_slots")]
        public int InitialUnlockedEquipmentSlots { get; set; }
    }
}
