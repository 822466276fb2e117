using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    /// <summary>
    /// A group of VOReward entries shown as a single reward; Type is always Bundle. Params has no
    /// JsonProperty, so Newtonsoft binds it by its property name, matching case-insensitively.
    /// </summary>
    public class VORewardBundle : IReward
    {
        /// <summary>
        /// Gets or sets the rewards.
        /// </summary>
        /// <value>The rewards.</value>
        [JsonProperty("rewards")]
        public List<VOReward> Rewards;

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public Dictionary<string, string> Params { get; set; }
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        [JsonIgnore]
        public RewardType Type
        {
            get { return RewardType.Bundle; }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets the icon sprite.
        /// </summary>
        /// <value>The icon sprite.</value>
        [JsonIgnore]
        public Sprite IconSprite
        {
            get
            {
                // Icon lookup order: the explicit icon, then a shared product-bundle icon if any
                // reward is a product, then Params["icon"].
                if (!string.IsNullOrEmpty(Icon))
                {
                    return IconUtils.GetIcon(Icon);
                }

                if (Rewards.Any(r => r.Type == RewardType.Product))
                {
                    return IconUtils.GetIcon("Bundles/Products");
                }

                return IconUtils.GetIcon(Params["icon"]);
            }
        }

        /// <summary>
        /// Gets the description translation.
        /// </summary>
        /// <value>The description translation.</value>
        public string DescriptionTranslation
        {
            // Same key as VOReward.DescriptionTranslation and NameTranslation use for bundles.
            get { return Loca.Get("description_" + Params["bundle_id"]); }
        }

        /// <summary>
        /// Get the evo level for this reward, if useful.
        /// </summary>
        /// <returns>The evo level.</returns>
        public int GetEvolevel()
        {
            // Type is always Bundle here, so this returns 0.
            switch (Type)
            {
                case RewardType.Product:
                    {
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(Params["product_id"]);
                        return product.EvoLevel;
                    }
            }

            return 0;
        }
    }
}
