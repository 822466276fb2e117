/*
 * Carries out a tutorial fulfilled action passed to it.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public interface ITutorialActionExecuter
  {
    void ExecuteAction(TutorialFulfilledAction action);
  }
}
