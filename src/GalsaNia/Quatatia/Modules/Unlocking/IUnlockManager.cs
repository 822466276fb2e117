/*
 * Checks unlock state by MongoId, unlocks by string id, and reports whether it is initialized.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Unlocking
{
  public interface IUnlockManager
  {
    bool IsObjectUnlocked(MongoId identifier);
    void UnlockObject(string id);

    bool IsInitialized { get; }
  }
}
