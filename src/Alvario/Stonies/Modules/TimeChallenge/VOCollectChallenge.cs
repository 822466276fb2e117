/*
 * Saved state of a collect challenge: the number of reward stages granted and the per-product
 * collected counts, serialized as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOCollectChallenge : VOTimeChallenge
    {
        [JsonProperty("stage_reward_granted")]
        public int StageRewardGranted { get; set; }
        [JsonProperty("products_collected")]
        public Dictionary<string, int> ProductsCollected { get; set; }
    }
}
