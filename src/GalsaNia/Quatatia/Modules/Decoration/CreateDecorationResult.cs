/*
 * Holds the server's reply to creating a decoration, with each member bound to its snake_case JSON
 * key so CreateDecorationCommand can populate it from the batch result.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class CreateDecorationResult
    {
        [JsonProperty("next_charge_time")]
        public EpochTime NextChargeTime;

        [JsonProperty("next_rewards")]
        public List<VOReward> NextRewards { get; set; }

        [JsonProperty("times_used")]
        public int TimesUsed { get; set; }        
    }
}
