/*
 * Bus message raised when an employee is selected, with the employee as sender and Employee.
 * OpenContextMenu, settable after construction, says whether a context menu should open.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    public class EmployeeSelectedMessage : MessageBase
    {
        public EmployeeSelectedMessage(EmployeeDataProvider sender, bool openContextMenu)
            : base(sender)
        {
            Employee = sender;
            OpenContextMenu = openContextMenu;
        }

        public EmployeeDataProvider Employee { get; private set; }

        public bool OpenContextMenu { get; set; }
    }
}
