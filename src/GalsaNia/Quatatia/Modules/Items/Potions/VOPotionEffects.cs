/*
 * Holds a potion template's parsed effect list; ProductTemplate is excluded from JSON, and
 * PotionManager fills only PotionEffects when building it.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class VOPotionEffects : IPotionEffects
    {

        [JsonIgnore]
        public IProductTemplate ProductTemplate { get; set; }

        [JsonProperty("potion_effects")]
        public List<IPotionEffect> PotionEffects { get; set; }

    }
}
