/*
 * One product requirement of a repairing: which product, how many, and its parent repairing.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Repair
{
  public interface IRepairingEntry
  {
    IProductTemplate Product { get; }

    IRepairing Repairing { get; }

    int Quantity { get; }
  }
}
