/*
 * Buy option read from JSON: an id under the _id key and its price.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Payment
{
    public class VOBuyOption
    {
		[JsonProperty(PropertyName = "_id")]
		public MongoId Id { get; set; }
        public VOPrice Price {get; set;}
    }
}
