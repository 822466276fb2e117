/*
 * JSON entry that names a payment reward by id, with an integer factor for its amount.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentRewardEntry
    {
		[JsonProperty("payment_reward_id")]
        public MongoId PaymentRewardId { get; set; }
		[JsonProperty("amount_factor")]
		public int AmountFactor { get; set; }
    }
}
