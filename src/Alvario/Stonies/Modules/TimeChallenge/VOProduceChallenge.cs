/*
 * Saved progress of a produce challenge, adding counters for the stage and building rewards and
 * produced amounts keyed by string to the common challenge data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOProduceChallenge : VOTimeChallenge
    {
        [JsonProperty("stage_reward_granted")]
        public int StageRewardGranted { get; set; }
        
        [JsonProperty("building_reward_granted")]
        public int BuildingRewardGranted { get; set; }
        
        [JsonProperty("products_produced")]
        public Dictionary<string, int> ProductsProduced { get; set; }
    }
}
