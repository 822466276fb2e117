/*
 * JSON shapes of a time-limited bonus rule. Packages whose coin amount lies between MinCoins and
 * MaxCoins get the rewards of each referenced payment item, repeated Amount times.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace Alvario.Stonies.Payment
{
    public class VOPaymentItemsConfig
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("start")]
        public DateTime StartDate { get; set; }

        [JsonProperty("end")]
        public DateTime EndDate { get; set; }

        [JsonProperty("coins_min")]
        public int MinCoins { get; set; }

        /// <summary>
        /// 0 means no upper limit when rules are matched in GetPaymentViewData.
        /// </summary>
        [JsonProperty("coins_max")]
        public int MaxCoins { get; set; }

        [JsonProperty("payment_items")]
        public List<VOPaymentItemRef> PaymentItems { get; set; }
    }

    public class VOPaymentItemRef
    {
        [JsonProperty("id")]
        public string PaymentItemId { get; set; }

        [JsonProperty("amount")]
        public int Amount { get; set; }
    }
}
