/*
 * One product and quantity inside a conversion, with a link back to that conversion.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductConversionEntry 
    {
        IProductTemplate Product           { get; }
        IProductConversion         ProductConversion { get; }
        int                  Quantity          { get; }
    }
}
