/*
 * Paired query: callers can check ProvidesSkinNameForComponent before asking
 * GetSkinNameForComponent for the same component reference.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
  public interface ISpriteNameProvider {
    bool ProvidesSkinNameForComponent(GameObjectComponentRef def);
    string GetSkinNameForComponent(GameObjectComponentRef def);
  }
}
