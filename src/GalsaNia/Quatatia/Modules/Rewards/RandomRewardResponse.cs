/*
 * Server payload holding the rewards queued for the next random grant.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Rewards
{
  public class RandomRewardResponse
  {
    [JsonProperty("next_rewards")]
    public List<VOReward> NextRewards;
  }
}
