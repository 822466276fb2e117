/*
 * Bus message announcing an employee's assignment to a living place; it carries only the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    public class EmployeeAssignedToLivingPlaceMessage : MessageBase
    {
        public EmployeeAssignedToLivingPlaceMessage(object sender)
            : base(sender)
        {
        }
    }
}
