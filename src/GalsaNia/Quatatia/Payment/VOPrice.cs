/*
 * Plain currency price whose type is always Balance, with the amount read from the JSON "price"
 * key.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    [Serializable, JsonObject]
    public class VOPrice : IPrice
    {
        public VOPrice() {}

        public VOPrice(uint price, Currency currency)
        {
            Amount = price;
            Currency = currency;
        }

        public PriceType Type { get {return PriceType.Balance;} }

        [JsonProperty("price")]
        public uint Amount { get; set; }
        public Currency Currency { get; set; }

		public Sprite GetIcon() {
			// Loads the icon from Resources by the lowercased currency name. For example, Premium
			// loads Sprites/Icons/icon_currency_premium.
			return Resources.Load<Sprite>("Sprites/Icons/icon_currency_" + Currency.ToString ().ToLower ());
		}
    }
}
