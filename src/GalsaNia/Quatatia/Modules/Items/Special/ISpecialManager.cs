using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Special
{
    /// <summary>
    /// Handles products with a "special" block, such as items that unlock an inventory slot.
    /// </summary>
    public interface ISpecialManager : IProductTemplateExtender
    {
    }
}
