namespace GalsaNia.Quatatia.Park.Factories {
  
  /// <summary>
  /// Particular implementations of this are used for different types of game object definitions, e.g.
  /// components._conditions_rewards_actions_barriers_credits etc
  /// </summary>
  public interface IGameObjectDefinitionRepositoryManager {
    /// <summary>
    /// Definitions are keyed by both type and id, so the same id can exist under different types.
    /// </summary>
    void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def);
    GameObjectDefinition GetGameObjectDefinition(string type, string id);
  }
}
