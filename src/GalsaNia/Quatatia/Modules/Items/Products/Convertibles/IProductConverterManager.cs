/*
 * Declares a single operation that converts one given IUserProduct.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
  public interface IProductConverterManager
  {
    void ConvertProduct(IUserProduct product);
  }
}
