/*
 * Extension data holding a settable reference back to its user product.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IUserProductExtension : IExtensionData
  {
    IUserProduct UserProduct { get; set; }
  }
}
