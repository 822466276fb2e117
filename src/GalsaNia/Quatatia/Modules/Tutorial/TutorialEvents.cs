/*
 * Event handler delegates for tutorials, each taking a sender and TutorialEventArgs; ITutorial
 * declares one event per delegate.
 */
using GalsaNia.Quatatia.Modules.Tutorial;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
  public delegate void TutorialProgressed(object sender, TutorialEventArgs args);
  public delegate void TutorialStepProgressed(object sender, TutorialEventArgs args);
  public delegate void TutorialStepFulfilled(object sender, TutorialEventArgs args);
  public delegate void TutorialTextChanged(object sender, TutorialEventArgs args);
  public delegate void TutorialFinished(object sender, TutorialEventArgs args);
}
