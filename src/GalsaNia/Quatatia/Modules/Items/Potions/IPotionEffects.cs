using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    /// <summary>
    /// Base interface which defines how a potion instance looks like.
    /// </summary>
    public interface IPotionEffects : IProductTemplateExtension, IExtensionData
    {
        /// <summary>
        /// Gets the effects of this potion.
        /// </summary>
        List<IPotionEffect> PotionEffects { get; set; }
    }
}
