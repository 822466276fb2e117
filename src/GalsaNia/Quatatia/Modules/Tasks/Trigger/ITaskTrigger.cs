/*
 * Trigger with a settable parameterless callback and a Remove method.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public delegate void TriggerCallback();

    public interface ITaskTrigger
    {
        TriggerCallback OnTrigger { get; set; }
        void Remove();
    }
}
