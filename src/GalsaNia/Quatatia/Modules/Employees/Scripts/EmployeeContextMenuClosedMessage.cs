/*
 * Sender-only message with no data beyond what the base message holds.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeContextMenuClosedMessage : MessageBase
    {
        public EmployeeContextMenuClosedMessage (object sender) : base (sender)
        {
        }
    }
}
