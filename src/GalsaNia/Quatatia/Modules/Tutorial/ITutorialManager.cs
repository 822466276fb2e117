/*
 * Tracks tutorials: initialization, whether one is running, the last tutorial's name, the active
 * tutorial, finished checks by id, and executers per action type.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public interface ITutorialManager
  {
    bool TutorialsInitialized { get; }
    bool InTutorial { get; }
    string NameOfLastTutorial { get; }
    /// <summary>
    /// Register and deregister take the same executer and action type pair.
    /// </summary>
    void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);
    void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action);
    ITutorial GetActiveTutorial();
    bool IsTutorialFinished(string tutorialId);
  }
}
