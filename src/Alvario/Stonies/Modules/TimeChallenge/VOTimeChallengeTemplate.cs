/*
 * Common template data for every time challenge, read from JSON.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Upgrades;
using Newtonsoft.Json;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class VOTimeChallengeTemplate : ITimeChallengeTemplate
    {
        #region ITimeChallengeTemplate Implementation

        [JsonProperty("_id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Chooses the challenge class in TimeChallengeManager.CreateFromData and the template
        /// class in TimeChallengeTemplateConverter.
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Serves both as the starting RemainingTime of an epoch challenge and as the length of the
        /// window after StartDate in IsChallengeActive.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration
        {
            get;
            set;
        }

        [JsonProperty("rewards")]
        public List<IReward> Rewards
        {
            get;
            set;
        }

        [JsonProperty("start_rewards")]
        public List<IReward> StartRewards
        {
            get;
            set;
        }

        [JsonProperty("icon")]
        public string Icon
        {
            get;
            set;
        }

        /// <summary>
        /// A challenge is skipped when the user's EvoLevel is below this value.
        /// </summary>
        [JsonProperty("min_evolevel")]
        public int MinEvolevel
        {
            get;
            set;
        }

        [JsonProperty("start_date")]
        public EpochTime StartDate { get; set; }
        
        /// <summary>
        /// Decides whether the manager publishes an AddTimeChallengeMessage for challenges restored
        /// from user data or added by the simulation.
        /// </summary>
        [JsonProperty("show_challenge_button")]
        public bool ShowUI { get; set; }

        #endregion
    }
}
