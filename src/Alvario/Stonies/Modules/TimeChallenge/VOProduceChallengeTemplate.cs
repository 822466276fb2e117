/*
 * Produce challenge template: reward stages, each with product requirements, plus rewards for
 * construction; TimeChallengeTemplateConverter fills both from type_details.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOProduceChallengeTemplate : VOTimeChallengeTemplate
    {
        [JsonProperty("reward_stages")]
        public List<VOTimeChallengeStageReward> RewardStages { get; set; }

        [JsonProperty("building_built_rewards")]
        public List<IReward> BuildingBuiltRewards { get; set; }
    }
}
