/*
 * One parameterless action a task can perform through Do.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
  public interface ITaskAction
  {
    void Do();
  }
}
