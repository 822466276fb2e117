/*
 * A product the user holds: its count, product id and template, plus extension data through
 * IExtensionDataProvider.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IUserProduct : IExtensionDataProvider
  {
    int Count { get; }
    string ProductId { get; }
    IProductTemplate ProductTemplate { get; }
  }
}
