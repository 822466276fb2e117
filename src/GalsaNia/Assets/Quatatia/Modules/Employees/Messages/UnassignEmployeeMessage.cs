/*
 * Bus message asking that an employee be unassigned, carrying the sender and that employee, set
 * once at construction.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Assets.Quatatia.Modules.Employees.Messages
{
	public class UnassignEmployeeMessage : MessageBase
	{
		public UnassignEmployeeMessage(object sender, IEmployee employee)
			: base(sender)
		{
			Employee = employee;
		}

		public IEmployee Employee { get; private set; }
	}
}
