using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    /// <summary>
    /// Minimal model to manage reward multiplier data.
    /// </summary>
    [System.Serializable]
    public class VORewardMulitplier
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty("_id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the factor.
        /// </summary>
        /// <value>The factor.</value>
        [JsonProperty("factor")]
        public float Factor { get; set; }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>The price.</value>
        [JsonProperty("price")]
        public int Price { get; set; }

        /// <summary>
        /// Gets or sets the minimum evo level for the reward multiplier to be available.
        /// </summary>
        /// <value>The minimum evolevel.</value>
        [JsonProperty("min_evolevel")]
        public int MinEvolevel { get; set; }

        /// <summary>
        /// Gets or sets the maximum evo level for the reward multiplier to be available.
        /// </summary>
        /// <value>The maximum evolevel.</value>
        [JsonProperty("max_evolevel")]
        public int MaxEvolevel { get; set; }

        /// <summary>
        /// Gets or sets the start date of the reward multiplier.
        /// </summary>
        /// <value>The start date.</value>
        [JsonProperty("start_date")]
        [JsonConverter(typeof(CompletionTimeConverter))]
        public EpochTime StartDate { get; set; }

        /// <summary>
        /// The duration until the double-reward event ends.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }
    }
}
