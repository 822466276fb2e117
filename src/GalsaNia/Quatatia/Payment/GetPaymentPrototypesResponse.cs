/*
 * Deserialized result of the payment prototypes call, holding the JSON buy option and payment
 * reward lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class GetPaymentPrototypesResponse
    {
		[JsonProperty("buy_options")]
        public List<VOBuyOption> BuyOptions { get; set; }
		[JsonProperty("payment_rewards")]
	    public List<VOPaymentReward> PaymentRewards { get; set; }
    }
}
