/*
 * Bus message carrying an employee and the id string of the working place it should be assigned
 * to, both fixed at construction.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Assets.Quatatia.Modules.Employees.Messages
{
	public class AssignEmployeeMessage : MessageBase
	{
		public AssignEmployeeMessage(object sender, IEmployee employee, string workingPlaceId)
			: base(sender)
		{
			Employee = employee;
			WorkingPlaceId = workingPlaceId;
		}

		public IEmployee Employee { get; private set; }

		public string WorkingPlaceId { get; private set; }
	}
}
