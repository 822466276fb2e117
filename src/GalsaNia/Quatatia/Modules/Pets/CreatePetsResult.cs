/*
 * Deserialization target for a server response, mapping the next_charge_time, next_rewards and
 * times_used JSON keys onto the charge time, upcoming rewards and use count.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Pets
{
    public class CreatePetsResult
    {
        [JsonProperty("next_charge_time")]
        public EpochTime NextChargeTime;
        [JsonProperty("next_rewards")]
        public List<VOReward> NextRewards { get; set; }
        [JsonProperty("times_used")]
        public int TimesUsed { get; set; }

    }
}
