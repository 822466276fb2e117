/*
 * Bus message carrying a sequence of employees after a change; the sequence is stored as given.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
	public class EmployeesChangedMessage : MessageBase
	{
		public EmployeesChangedMessage(object sender, IEnumerable<IEmployee> employees)
			: base(sender)
		{
			Employees = employees;
		}

		public IEnumerable<IEmployee> Employees { get; private set; }
	}
}
