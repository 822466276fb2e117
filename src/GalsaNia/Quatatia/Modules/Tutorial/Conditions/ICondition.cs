/*
 * Tutorial condition with an id, integer progress, and fulfilled, optional and
 * cancel-other-conditions flags. It has an Activate method and raises events on progress and
 * fulfilment.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
  public delegate void ConditionProgressed (object sender, ConditionEventArgs args);
  public delegate void ConditionFullfilled (object sender, ConditionEventArgs args);

  public interface ICondition
  {
    int Id { get; }
    int Progress { get; set; }
    bool Fulfilled { get; set; }
    void Activate();
    bool Optional { get; set; }
    bool CancelOtherConditions { get; set;}
    event ConditionProgressed OnProgress;
    event ConditionFullfilled OnFullfilled;

  }
}
