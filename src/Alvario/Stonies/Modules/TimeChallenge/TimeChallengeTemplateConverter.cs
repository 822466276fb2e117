/*
 * Chooses the template class that JSON is read into, based on the object's type field, and copies
 * the subtype fields from type_details by hand. A missing or unrecognised type, including
 * timed_gift_challenge, yields the base template. The type comparisons are exact and
 * case-sensitive.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimeChallengeTemplateConverter : JsonCreationConverter<VOTimeChallengeTemplate>
    {
        protected override VOTimeChallengeTemplate Create(System.Type objectType, JObject jObject)
        {
            if (jObject["type"] == null)
            {
                return new VOTimeChallengeTemplate();
            }

            // Example: type evolevel with type_details {evolevel_end: 7} gives an epoch template
            // with Epoch 7; a value that is not an integer makes int.Parse throw.
            if (string.Equals(jObject["type"].ToString(), "evolevel"))
            {
                var epoch = new VOEpochChallengeTemplate();
                epoch.Epoch = int.Parse(jObject["type_details"]["evolevel_end"].ToString());
                return epoch;
            }

            // In the typed branches, type_details and the key read from it must be present; if
            // either is missing, the indexer returns null and the next access throws a
            // NullReferenceException.
            if (string.Equals(jObject["type"].ToString(), "produce_challenge"))
            {
                var challenge = new VOProduceChallengeTemplate();
                challenge.RewardStages = jObject["type_details"]["reward_stages"].ToObject<List<VOTimeChallengeStageReward>>();
                challenge.BuildingBuiltRewards = jObject["type_details"]["building_built_rewards"].ToObject<List<IReward>>();
                return challenge;
            }

            if (string.Equals(jObject["type"].ToString(), "upgrade_building_challenge"))
            {
                var challenge = new VOUpgradeBuildingChallengeTemplate();
                challenge.BuildingId = jObject["type_details"]["building_id"].ToString();
                challenge.PossibleRewards = jObject["type_details"]["possible_rewards"]
                    .ToObject<List<VOUpgradeChallengeStageReward>>();

                return challenge;
            }
            
            if (string.Equals(jObject["type"].ToString(), "collect_challenge"))
            {
                var challenge = new VOCollectChallengeTemplate();
                challenge.RewardStages = jObject["type_details"]["reward_stages"].ToObject<List<VOTimeChallengeStageReward>>();

                return challenge;
            } 

            return new VOTimeChallengeTemplate();
        }
    }
}
