/*
 * Payment reward definition from JSON: its id under _id and the list of rewards it grants.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class VOPaymentReward
    {
        [JsonProperty(PropertyName = "_id")]
        public MongoId Id { get; set; }
		public List<VOReward> Rewards {get; set;}
    }
}
