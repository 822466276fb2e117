/*
 * Step actions for focusing, highlighting, interactability, cells and allowed input.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public enum TutorialStepActionType
  {
    FocusEntity,
    HighlightEntity,
    SetInteractableEntities,
    FocusCell,
    SetAllowedInputType,
    UnSetInteractableEntities,
  }
}
