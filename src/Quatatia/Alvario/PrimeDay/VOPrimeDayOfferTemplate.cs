/*
 * A prime day offer as read from JSON. It holds its id, its UTC availability window, its evo-level
 * reward tiers and the premium price that BuyOffer charges from "coins".
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace Quatatia.Alvario.PrimeDay {
    public class VOPrimeDayOfferTemplate {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("start_date")]
        public DateTime StartTimeStamp;

        [JsonProperty("end_date")]
        public DateTime EndTimeStamp;
        


        [JsonProperty("evolevel_rewards")]
        public List<VOPrimeDayEvoRewards> EvolevelRewards;


        [JsonProperty("coins")]
        public int Price;

        /// <summary>
        /// Filled from "coin_equivalent", a separate value from the charged Price.
        /// </summary>
        [JsonProperty("coin_equivalent")]
        public int OriginalPrice;
    }
}
