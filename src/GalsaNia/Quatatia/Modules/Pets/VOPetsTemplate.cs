/*
 * Template for a pet type, read from JSON, holding the charge time and the list of rewards a pet
 * of this type can give.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.ValueObjects;

using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Pets
{
    [System.Serializable]
    [JsonObject]
    public class VOPetsTemplate : VOParkObjectTemplate
    {
        [JsonProperty("charge_time")]
        public int ChargeTime { get; set; }

        [JsonProperty("possible_rewards")]
        public List<VOReward> PossibleRewards { get; set; }
    }
}
