/*
 * Holds the state of an event building slot: its next charge time, which the info panel counts
 * down to, its queued rewards, its use count and its event id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.MaterialSupplier;

namespace GalsaNia.Quatatia.Modules.EventBuildings
{
    public class EventBuildingSlot : IRandomRewardProvider
    {
        public EpochTime next_charge_time { get; set; }
        public List<VOReward> next_rewards { get; set; }
        public int times_used { get; set; }
        public string event_id { get; set; }
    }
}
