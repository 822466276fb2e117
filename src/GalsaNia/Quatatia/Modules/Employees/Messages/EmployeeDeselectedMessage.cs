/*
 * Bus message raised when an employee is deselected; the employee is both the sender and the
 * Employee property.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    public class EmployeeDeselectedMessage : MessageBase
    {
        public EmployeeDeselectedMessage(EmployeeDataProvider sender) : base(sender)
        {
            Employee = sender;
        }

        public EmployeeDataProvider Employee { get; private set; }
    }
}
