/*
 * Holds one decoration stored in a chamber, as read from JSON: its id, when it next charges, how
 * often it was used and its next rewards. TemplateId exposes decoration_id for
 * IRandomRewardProvider.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Modules.Decoration;
using Newtonsoft.Json;

namespace Quatatia.Modules.Container
{
    public class VOChamberDeco : IRandomRewardProvider
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        public string decoration_id { get; set; }

        /// <summary>
        /// Read through CompletionTimeConverter; the UI treats zero or negative remaining seconds
        /// as ready to collect.
        /// </summary>
        [JsonConverter(typeof(CompletionTimeConverter))]
        public EpochTime next_charge_time { get; set; }

        public string TemplateId
        {
            get { return decoration_id; }
        }

        public List<VOReward> next_rewards { get; set; }

        public int times_used { get; set; }

        public VODecorationTemplate Template { get; set; }
    }
}
