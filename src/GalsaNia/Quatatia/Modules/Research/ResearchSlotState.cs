/*
 * States a research slot can show, from startable through blocking causes to planned.
 */
namespace GalsaNia.Quatatia.Modules.Research
{
  public enum ResearchSlotState
  {
    Startable,
    Researching,
    Finished,
    MaterialMissing,
    WorkerMissing,
    PrerequisitesNotMet,
    OtherResearchRunning,
    Planned
  }
}
