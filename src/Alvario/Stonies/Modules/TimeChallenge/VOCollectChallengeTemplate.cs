/*
 * Collect challenge template that adds its reward stages, read from "reward_stages".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOCollectChallengeTemplate : VOTimeChallengeTemplate
    {
        [JsonProperty("reward_stages")]
        public List<VOTimeChallengeStageReward> RewardStages { get; set; }
    }
}
