/*
 * Value object for one placed pet, holding its template id, the time of its next charge, the
 * rewards it will give next and how often it has been used.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Pets
{
    public class VOPets : VOParkObject, IRandomRewardProvider
    {
        public string pets_id { get; set; }

        /// <summary>
        /// This may be null, and PetsIngameInfo then shows an empty time label.
        /// </summary>
        public EpochTime next_charge_time { get; set; }

        public override string TemplateId
        {
            get { return pets_id; }
        }

        public List<VOReward> next_rewards { get; set; }
        public int times_used { get; set; }
    }
}
