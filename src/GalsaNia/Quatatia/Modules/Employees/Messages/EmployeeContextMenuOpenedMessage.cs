/*
 * Bus message signalling that an employee context menu opened; it carries only the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    public class EmployeeContextMenuOpenedMessage : MessageBase
    {
        public EmployeeContextMenuOpenedMessage(object sender)
            : base(sender)
        {
        }
    }
}
