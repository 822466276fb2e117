/*
 * Template of the building challenge: the building it watches and the rewards offered per upgrade
 * stage.
 */
using System.Collections.Generic;

namespace Alvario.Stonies.Modules.TimeChallenge
{
	public class VOUpgradeBuildingChallengeTemplate : VOTimeChallengeTemplate
	{
        public string BuildingId              { get; set;}
		public List<VOUpgradeChallengeStageReward> PossibleRewards { get; set; }
	}
}
