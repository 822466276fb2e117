/*
 * Builds extension data for templates and user products from a JToken, and is told about product
 * count changes as old and new values.
 */
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IProductTemplateExtender
  {
    IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data);
    IUserProductExtension GetExtensionData(IUserProduct product, JToken data);
    void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount);
  }
}
