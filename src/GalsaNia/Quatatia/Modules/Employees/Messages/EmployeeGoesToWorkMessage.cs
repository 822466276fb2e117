/*
 * Two internal bus messages, one for an employee starting its way to work and one for that trip
 * being canceled. In each, the employee is passed as sender and also exposed as Employee.
 */
namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    using GalsaNia.Core.Messages;

    internal class EmployeeGoesToWorkMessage : MessageBase
    { 
        public EmployeeGoesToWorkMessage(EmployeeDataProvider sender)
            : base(sender)
        {
            Employee = sender;
        }

        public EmployeeDataProvider Employee { get; private set; }
    }

    internal class CanceledEmployeeGoesToWorkMessage : MessageBase
    {
        public CanceledEmployeeGoesToWorkMessage(EmployeeDataProvider sender)
            : base(sender)
        {
            Employee = sender;
        }

        public EmployeeDataProvider Employee { get; private set; }
    }
}
