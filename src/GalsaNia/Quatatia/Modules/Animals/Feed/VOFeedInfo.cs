/*
 * Feeding requirements read from JSON: the "hunger_decay" value, the food types that can be used,
 * and the quantity needed under "quantity".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Feed
{
    [Serializable]
    public class VOFeedInfo
    {
        [JsonProperty("hunger_decay")]
        public float HungerDecay { get; set; }

        [JsonProperty("food_types" )]
        public List<string> FoodTypes { get; set; }

        [JsonProperty("quantity")]
        public int QuantityNeeded{ get; set; }
    }
}
