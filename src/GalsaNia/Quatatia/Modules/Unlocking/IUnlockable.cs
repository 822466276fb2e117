/*
 * Anything that can be unlocked, identified by a MongoId.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Unlocking
{
  public interface IUnlockable
  {
    MongoId Id { get; }
  }
}
