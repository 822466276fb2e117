/*
 * JSON shape of one upgrade stage: its stage label and the rewards for reaching it, as displayed
 * by StageRewardViewModel.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    internal class StageReward
    {
        [JsonProperty("upgrade_stage")]
        public string UpgradeStage { get; set; }

        [JsonProperty("rewards")]
        public List<VOReward> Rewards { get; set; }
    }
}
