/*
 * Warehouse snapshot: read-only maximum space, settable bought space, and the products held.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IWarehouseData
  {
    int MaxSpace { get; }
    int SpaceBought { get; set; }
    IEnumerable<IUserProduct> Products { get; }
  }
}
