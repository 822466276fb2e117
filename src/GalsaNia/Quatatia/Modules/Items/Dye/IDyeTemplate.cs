/*
 * Product template extension that carries the DyeColor of a dye.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Dye
{
    public interface IDyeTemplate : IProductTemplateExtension, IExtensionData
    {
        DyeColor Color { get; }
    }
}
