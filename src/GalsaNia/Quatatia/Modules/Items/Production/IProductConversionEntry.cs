using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Serialization;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /// <summary>
    /// One product and amount in a recipe.
    /// </summary>
    public interface IProductConversionEntry 
    {
        IProductTemplate Product           { get; }
        IProductConversion         ProductConversion { get; }
        int                  Quantity          { get; }
    }
}
