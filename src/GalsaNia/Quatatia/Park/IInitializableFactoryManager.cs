/*
 * Factory manager lifecycle: loads prototypes from a response, clears them, deinitializes, and
 * adds game object definitions by type and id.
 */
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park
{
  public interface IInitializableFactoryManager
  {
    void DeInitialize();
    void ClearProtoypes();
    void HandlePrototypes(GetGamePrototypesResponse response);

    void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def);
  }
}
