/*
 * JSON model of one gift: backend "_id", its rewards, and the "day" used to order the popup list.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    public class VOGift : IGift
    {

        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("rewards")]
        public VOReward[] Rewards { get; set; }

        [JsonProperty("day")]
        public int Day { get; set; }
    }
}
