/*
 * Pairs a product id and quantity with the matching product template.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Extension
{
    public interface IProductCostEntry
    {
        string ProductId { get; }
        int Quantity { get; }
        IProductTemplate Product { get; }
    }
}
