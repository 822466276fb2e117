/*
 * Repository contract keyed by a string id, with an add method and a lookup method for
 * GameObjectDefinition values.
 */
namespace GalsaNia.Quatatia.Park.Factories {

  public interface IGameObjectDefinitionRepository {
    void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def);
    
    GameObjectDefinition GetGameObjectDefinition(string id);
  }
}
