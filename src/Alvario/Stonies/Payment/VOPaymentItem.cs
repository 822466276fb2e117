/*
 * JSON shape of a payment item whose rewards are granted as bonuses; Id is matched against
 * VOPaymentItemRef.PaymentItemId.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace Alvario.Stonies.Payment
{
    public class VOPaymentItem
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("first_payment")]
        public bool IsFirstPaymentItem { get; set; }

        public List<VOReward> Rewards;
    }
}
