/*
 * Runs child steps one after another as a single step, ordered by their Step numbers. Each load
 * picks the first unfulfilled child, copies its buttons and texts onto the composite and listens
 * to it. When that child is fulfilled the next one is loaded, and when none remain the composite
 * itself is fulfilled. Child progress is passed on through SilentStepProgressed.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public class CompositeTutorialStep : TutorialStep
  {
    private TutorialStep _currentStep;

    public CompositeTutorialStep(int step) : base(string.Empty, step, string.Empty, string.Empty, false) {
    }

    public IEnumerable<TutorialStep> Steps {
      get;
      private set;
    }

    public void SetTutorialSteps(IEnumerable<TutorialStep> steps)
    {
      // OrderBy is lazy, so the ordering is recomputed on every search. SetTutorialSteps must run
      // before Activate, since Steps is null until then.
      Steps = steps.OrderBy(each => each.Step);
    }

    public override ICondition Condition {
      get {
        return null;
      }
      set {
      }
    }

    public override void Activate()
    {
      LoadNextStep();
    }

    private void LoadNextStep()
    {
      if (_currentStep != null) {
        _currentStep.OnProgress -= _currentStep_OnProgress;
        _currentStep.OnFullfilled -= _currentStep_OnFullfilled;
      }

      TutorialStep nextStep = Steps.FirstOrDefault(step => !step.Fulfilled);

      if (nextStep == null) {
        StepFulfilled();

        return;
      }

      _currentStep = nextStep;

      _currentStep.OnProgress += _currentStep_OnProgress;
      _currentStep.OnFullfilled += _currentStep_OnFullfilled;

      SetTutorialButtons(_currentStep.TutorialButtons);
      SetInactiveTutorialButtons(_currentStep.InactiveTutorialButtons);

      SetTexts(_currentStep.Headline, _currentStep.Text);

      _currentStep.Activate();
    }

    private void _currentStep_OnFullfilled(object sender, TutorialStepEventArgs args)
    {
      LoadNextStep();
    }

    private void _currentStep_OnProgress(object sender, TutorialStepEventArgs args)
    {
      SilentStepProgressed();
    }
  }
}
