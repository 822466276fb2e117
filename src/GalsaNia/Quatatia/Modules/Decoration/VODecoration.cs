/*
 * Holds the saved state of one placed decoration: its template id, when it next charges, the
 * rewards waiting to be collected and how often it has been used. GetAcceleratePrice turns the
 * remaining time into a price, and the converter gives JSON deserialization a fresh empty instance
 * to fill.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Decoration
{
    public class VODecoration : VOParkObject, IRandomRewardProvider
    {
        public VODecoration()
        {
        }

        public override string TemplateId
        {
            get
            {
                return decoration_id;
            }
        }

        public string decoration_id { get; set; }

        public EpochTime next_charge_time { get; set; }

        public List<VOReward> next_rewards { get; set; }

        public int times_used { get; set; }

        /// <summary>
        /// Remaining seconds are rounded up to whole hours and multiplied by the base amount,
        /// keeping the same currency. For example, 5400 seconds left gives 2 hours, so the price is
        /// twice the base amount. next_charge_time must be set.
        /// </summary>
        public IPrice GetAcceleratePrice(IPrice basePrice)
        {
            return new VOPrice()
            {
                Currency = basePrice.Currency,
                Amount = (uint)Math.Ceiling(next_charge_time.GetRemainingSeconds() / 60d / 60d) * basePrice.Amount
            };
        }
    }

    public class VODecorationConverter : JsonCreationConverter<VODecoration>
    {
        protected override VODecoration Create(Type objectType, JObject jObject)
        {
            return new VODecoration();
        }
    }
}
