/*
 * JSON shape of one purchasable package in the config response. PaymentManager uses
 * ProductIdentifier to match store products, Coins and Bonus for displayed amounts, Icon for the
 * image and PriceInCoins for the starter-pack price.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;
using UnityEngine;

namespace Alvario.Stonies.Payment
{
    public class VOPaymentConfig
    {
        [JsonProperty("package_name")]
        public string ProductIdentifier { get; set; }

        [JsonProperty("tier")]
        public string Tier { get; set; }

        [JsonProperty("coins")]
        public int Coins { get; set; }

        [JsonProperty("bonus")]
        public int Bonus { get; set; }

        [JsonProperty("rewards")]
        public List<VOReward> Rewards;

        [JsonProperty("icon")]
        public string Icon;

        [JsonProperty("isBestPrice")]
        public bool IsBestPrice { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft maps it by its own name.
        /// </summary>
        public string Type { get; set; }
        
        [JsonProperty("coin_equivalent")]
        public int PriceInCoins { get; set; }
    }
}
