/*
 * A tutorial made of steps. It exposes its name, current step, and fulfilled, active and paused
 * flags. It raises events for overall progress, step progress, step fulfilment, text changes and
 * finishing. Its steps and fulfilled actions are supplied through the two setters.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tutorial;


namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public interface ITutorial
  {
    event TutorialProgressed OnProgress;
    event TutorialStepFulfilled OnStepFulfilled;
    event TutorialStepProgressed OnStepProgressed;
    event TutorialTextChanged OnTextChanged;
    event TutorialFinished OnFinish;

    TutorialStep CurrentStep { get; }
    bool Fulfilled { get; }
    bool IsActive { get; }
    bool Paused { get; }
    string Name { get; }

    IEnumerable<TutorialFulfilledAction> FulfilledActions { get; }

    void Activate();
    void SetFulfilledActions(IEnumerable<TutorialFulfilledAction> actions);
    /// <summary>
    /// Takes the full step sequence; CurrentStep then reports which step is current.
    /// </summary>
    void SetTutorialSteps(IEnumerable<TutorialStep> tutorialSteps);
  }

}
