/*
 * Anything exposing a read-only integer storage space.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Storage
{
  public interface IStorage
  {
    int Space { get; }
  }
}
