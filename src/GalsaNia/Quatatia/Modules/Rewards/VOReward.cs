/*
 * Holds a reward read from JSON: a type enum that StringEnumConverter writes as its name, a
 * string-to-string parameter map and an optional icon name. The JsonIgnore getters and GetEvolevel
 * switch on Type and read the Params keys that type needs, then build icon paths and localisation
 * keys from them. A missing key makes the dictionary indexer throw KeyNotFoundException.
 * Product-based cases fetch a product template through the service locator, so IProductManager
 * must be registered before they run. Types a switch does not cover fall back to the Icon field or
 * to a fixed "reward description missing" text, and GetEvolevel returns 0 for them.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    /// <summary>
    /// Minimal model to manage product data.
    /// </summary>
    [System.Serializable]
    public class VOReward : IReward
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("type")]
        public RewardType Type { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        [JsonProperty("params")]
        public Dictionary<string, string> Params { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Returns the icon sprite.
        /// </summary>
        /// <value>The icon sprite.</value>
        [JsonIgnore]
        public Sprite IconSprite
        {
            get
            {
                // Energy, Employee and ExtraEmployee use fixed icon names and never read Params;
                // every other case needs its own key.
                switch (Type)
                {
                    case RewardType.Product:
                    {
                        // The sprite comes from the product's image, so Icon is ignored for
                        // products.
                        return ProductUtils.GetProductImageSprite(Params["product_id"]);
                    }
                    case RewardType.Energy:
                    {
                        return IconUtils.GetIcon("blitz_i");
                    }
                    case RewardType.Premium:
                    {
                        // No parameter is read here; the icon is the image of the premium-currency
                        // product.
                        return
                            ProductUtils.GetProductImageSprite(
                                ProductManager.PRODUCT_CURRENCY_PREMIUM);
                    }
                    case RewardType.Employee:
                    {
                        return IconUtils.GetIcon("icon_employee");
                    }
                    case RewardType.UnlockObject:
                    {
                        // The object_id prefix picks the icon folder. Prefixes are tested in the
                        // order below and the first match wins.
                        var id = Params["object_id"];
                        if (id.StartsWith("construction"))
                        {
                            // The full id, prefix included, is the file name, so construction_12
                            // gives constructions/construction_12.
                            return IconUtils.GetIcon("constructions/" + id);
                        }
                        if (id.StartsWith("research"))
                        {
                            return IconUtils.GetIcon("research/" + id);
                        }
                        if (id.StartsWith("upgrade"))
                        {
                            // Takes the number after the last underscore and subtracts one, so
                            // upgrade_3 gives upgrades/upgrade_building_2. int.Parse throws if
                            // that tail is not an integer.
                            var idIndex = int.Parse(id.Substring(id.LastIndexOf('_') + 1)) - 1;

                            return IconUtils.GetIcon(string.Format("upgrades/upgrade_building_{0}", idIndex));
                        }
                        if (id.StartsWith("feature"))
                        {
                            // Drops everything up to and including the first underscore, so
                            // feature_map gives features/map.
                            return IconUtils.GetIcon(string.Format("features/{0}", id.Substring(id.IndexOf('_') + 1)));
                        }
                        if (id.StartsWith("product"))
                        {
                            // Ids starting with product are passed on as product ids.
                            return ProductUtils.GetProductImageSprite(id);
                        }
                        // Ids with none of the five prefixes use the Icon field.
                        return IconUtils.GetIcon(Icon);
                    }
                    case RewardType.Decoration:
                    {
                        // Replace rewrites every occurrence of deco, so deco_5 becomes
                        // construction_5 and the icon is looked up in the construction folder.
                        var decoId = Params["decoration_id"].Replace("deco", "construction");
                        return IconUtils.GetIcon("constructions/" + decoId);
                    }
                    case RewardType.Pets:
                    {
                        return IconUtils.GetIcon("pets/" + Params["pets_id"]);
                    }
                    case RewardType.Building:
                    {
                        return IconUtils.GetIcon("buildings/" + Params["building_id"]);
                    }
                    case RewardType.Bundle:
                    {
                        // Bundles take their icon name from Params and not from the Icon property.
                        return IconUtils.GetIcon(Params["icon"]);
                    }
                    case RewardType.ExtraEmployee:
                    {
                        return IconUtils.GetIcon("icon_employee");
                    }
                    case RewardType.Construction:
                    {
                        return IconUtils.GetIcon("constructions/" + Params["construction_id"]);
                    }
                    case RewardType.PremiumShard:
                    {
                        // Like Premium, this uses a fixed product id, so no parameter is read.
                        return ProductUtils.GetProductImageSprite(ProductManager.PRODUCT_PREMIUM_SHARD);
                    }
                    case RewardType.PaintingBox:
                    {
                        return ProductUtils.GetProductImageSprite(Params["painting_box_id"]);
                    }
                    case RewardType.Boost:
                    {
                        return IconUtils.GetIcon("boosts/" + Params["boost_type"]);
                    }
                }
                // Only reached for Type values without a case above.
                return IconUtils.GetIcon(Icon);
            }
        }

        /// <summary>
        /// Returns the reward description for the applications current locale.
        /// </summary>
        /// <value>The description translation.</value>
        [JsonIgnore]
        public string DescriptionTranslation
        {
            get
            {
                // After the key, the arguments to Loca.Get come in pairs of placeholder name and
                // value. Amounts are passed as the raw strings from Params.
                switch (Type)
                {
                    case RewardType.Product:
                    {
                        // The result is the amount line, a newline, and then the product
                        // template's own description text.
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(Params["product_id"]);
                        return Loca.Get("reward_product_description",
                            "amount", Params["amount"], "product",  product.Translation)
                            + "\n" + product.DescriptionTranslation;
                    }
                    case RewardType.Energy:
                    {
                        return Loca.Get("reward_energy_description",
                            "amount", Params["amount"]);
                    }
                    case RewardType.Premium:
                    {
                        return Loca.Get("reward_premium_description",
                            "amount", Params["amount"]);
                    }
                    case RewardType.Employee:
                    {
                        return Loca.Get("reward_employee_description");
                    }
                    case RewardType.UnlockObject:
                    {
                        // Same prefix order as IconSprite, but the full id goes into the key, so
                        // construction_12 gives construction_plan_construction_12_name.
                        var id = Params["object_id"];
                        if (id.StartsWith("construction"))
                        {
                            return Loca.Get("reward_unlock_construction_description",
                                "construction", Loca.Get("construction_plan_" + id + "_name"));
                        }
                        if (id.StartsWith("research"))
                        {
                            return Loca.Get("reward_unlock_research_description",
                                "research", Loca.Get("research_" + id + "_name"));
                        }
                        if (id.StartsWith("upgrade"))
                        {
                            return Loca.Get("reward_unlock_upgrade_description",
                                "upgrade", Loca.Get("upgrade_" + id + "_name"));
                        }
                        if (id.StartsWith("feature"))
                        {
                            // The key keeps the whole id, so feature_map gives
                            // reward_feature_map_description, whereas the icon path drops the
                            // prefix.
                            return Loca.Get(string.Format("reward_{0}_description", id));
                        }
                        // Ids starting with product, or with no known prefix, get the fixed
                        // placeholder text instead of a localised one.
                        return "reward description missing";
                    }
                    case RewardType.Building:
                    {
                        return Loca.Get("reward_description_" + Params["building_id"]);
                    }
                    case RewardType.Decoration:
                    {
                        return Loca.Get("reward_description_" + Params["decoration_id"]);
                    }
                    case RewardType.Bundle:
                    {
                        // Uses the same bundle_id key as VORewardBundle's description.
                        return Loca.Get("description_" + Params["bundle_id"]);
                    }
                    case RewardType.ExtraEmployee:
                    {
                        return Loca.Get("reward_extra_employee_description");
                    }
                    case RewardType.Construction:
                    {
                        return Loca.Get("construction_plan_" + Params["construction_id"] + "_info_text");
                    }
                    case RewardType.Pets:
                    {
                        return Loca.Get("reward_description_" + Params["pets_id"]);
                    }
                    case RewardType.PremiumShard:
                    {
                        // Premium shards and painting boxes reuse the product description key and
                        // format, each with its own template.
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD);

                        return Loca.Get("reward_product_description",
                            "amount", Params["amount"], "product", product.Translation)
                            + "\n" + product.DescriptionTranslation;
                    }
                    case RewardType.PaintingBox:
                    {
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(Params["painting_box_id"]);

                        return Loca.Get("reward_product_description",
                            "amount", Params["amount"], "product", product.Translation)
                            + "\n" + product.DescriptionTranslation;
                    }
                    // The product of the multiplication is formatted with the current culture's
                    // ToString, so a factor of 0.125 gives 12.5 written with that culture's
                    // decimal separator.
                    case RewardType.Boost:
                    {
                        // The factor is a fraction shown as a percentage, e.g. "0.5" gives "50".
                        // float.Parse reads the value using the invariant culture.
                        return Loca.Get("reward_boost_" + Params["boost_type"], "factor", (float.Parse(Params["factor"], System.Globalization.CultureInfo.InvariantCulture) * 100).ToString());
                    }
                }
                // Only reached for Type values that none of the cases above cover.
                return "reward description missing";
            }
        }

        /// <summary>
        /// Gets the name translation.
        /// </summary>
        /// <value>The name translation.</value>
        [JsonIgnore]
        public string NameTranslation
        {
            get
            {
                // Employee, UnlockObject and Boost have no case here and fall through to the fixed
                // missing text, even though they do have descriptions.
                switch (Type)
                {
                    case RewardType.Product:
                    {
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(Params["product_id"]);
                        return product.Translation;
                    }
                    case RewardType.Energy:
                    {
                        return Loca.Get("alert_button_buy_energy");
                    }
                    case RewardType.Premium:
                    {
                        return Loca.Get("crystals");
                    }
                    case RewardType.Building:
                    {
                        return Loca.Get("building_" + Params["building_id"] + "_name");
                    }
                    case RewardType.Decoration:
                    {
                        // decoration_id goes into the key unchanged, so deco_5 gives
                        // construction_plan_construction_deco_5_name. IconSprite, by contrast,
                        // rewrites deco to construction.
                        return Loca.Get("construction_plan_construction_" + Params["decoration_id"] + "_name");
                    }
                    case RewardType.Bundle:
                    {
                        // Bundle and ExtraEmployee use their description keys as their names.
                        return Loca.Get("description_" + Params["bundle_id"]);
                    }
                    case RewardType.ExtraEmployee:
                    {
                        return Loca.Get("reward_extra_employee_description");
                    }
                    case RewardType.Construction:
                    {
                        return Loca.Get("construction_plan_" + Params["construction_id"] + "_name");
                    }
                    case RewardType.Pets:
                    {
                        return Loca.Get("pets_" + Params["pets_id"] + "_name");
                    }
                    case RewardType.PremiumShard:
                    {
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD);

                        return product.Translation;
                    }
                    case RewardType.PaintingBox:
                    {
                        var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(Params["painting_box_id"]);

                        return product.Translation;
                    }
                }
                // The name fallback returns the same text as the description fallback.
                return "reward description missing";
            }
        }

        /// <summary>
        /// Gets the evolevel.
        /// </summary>
        /// <returns>The evolevel.</returns>
        public int GetEvolevel()
        {
            // Only Product rewards have an evolution level, read from the product template. Every
            // other type returns 0.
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
