/*
 * Holds one reward entry deserialized from JSON: its upgrade stage, a charge time and the rewards
 * it can yield. The info panel picks the entry matching the building's current stage.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.EventBuildings
{
    [Serializable]
    public class VOUpgradeReward
    {
        [JsonProperty("upgrade_stage")]
        public int UpgradeStage { get; set; }

        [JsonProperty("charge_time")]
        public int ChargeTime { get; set; }

        [JsonProperty("possible_rewards")]
        public List<VOReward> PossibleRewards { get; set; }
    }
}
