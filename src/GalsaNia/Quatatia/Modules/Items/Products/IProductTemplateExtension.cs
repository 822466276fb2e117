/*
 * Extension data that keeps a settable reference back to its product template.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IProductTemplateExtension : IExtensionData
  {
    IProductTemplate ProductTemplate { get; set; }
  }
}
