/*
 * A user payment from JSON: its id, its amount, whether premium was paid (has_payed_premium) and
 * the rewards granted. PaymentManager records these from simulation ticks.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class VOUserPayment
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        public int Amount { get; set; }
        [JsonProperty("has_payed_premium")]
        public bool Payed { get; set; }

        [JsonProperty("granted_rewards")]
        public List<VOReward> Rewards { get; set; }
    }
}
