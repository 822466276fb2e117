/*
 * A bus message announcing that an employee's skills were improved, carrying that employee's data
 * provider.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Skills {
    public class EmployeeSkilledMessage : MessageBase {

        public EmployeeSkilledMessage(EmployeeDataProvider employee, object sender) : base(employee) {
            Employee = employee;
        }

        public EmployeeDataProvider Employee { get; private set; }
    }
}
