/*
 * Rewards for reaching one upgrade stage, read from JSON "upgrade_stage" and "rewards";
 * UpgradeBuildingChallenge uses the first entry whose stage matches the building's.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOUpgradeChallengeStageReward
    {
		[JsonProperty("upgrade_stage")]
        public int                  UpgradeStage { get; set; }
		[JsonProperty("rewards")]
        public List<IReward> Rewards;
	}
}
