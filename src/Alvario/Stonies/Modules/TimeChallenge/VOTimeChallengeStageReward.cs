/*
 * One reward stage: the products it requires, the rewards it grants and its stage number.
 * ProduceChallengeRewardViewModel shows only the first requirement.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOTimeChallengeStageReward
    {
        [JsonProperty("requirements")]
        public List<VOUserProduct> Requirements { get; set; }
        
        [JsonProperty("rewards")]
        public List<IReward> Rewards { get; set; }

        [JsonProperty("stage")]
        public int Stage { get; set; }
    }
}
