/*
 * Checks whether an employee may be assigned to a working place and returns a cause that can then
 * be shown through the message bus.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Jobs;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public interface IEmployeeAssignmentValidator
    {
        HasJobResultType MayAssignTo(IWorkerAssignmentModule workingPlace);
        void VisualiseCause(HasJobResultType cause, IMessageBus messageBus);
    }
}
