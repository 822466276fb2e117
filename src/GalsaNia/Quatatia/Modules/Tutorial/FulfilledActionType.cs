/*
 * Kinds of tutorial fulfilled action, used to register executers with ITutorialManager.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public enum FulfilledActionType
  {
    ShowHint,
    SetInteractableEntities,
  }
}
