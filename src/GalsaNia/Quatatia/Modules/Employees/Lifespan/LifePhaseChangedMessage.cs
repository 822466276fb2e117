/*
 * Bus message announcing that an employee's life phase changed, carrying the affected employee.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	public class LifePhaseChangedMessage : MessageBase
	{
		public LifePhaseChangedMessage(object sender, IEmployee employee) : base(sender)
		{
			Employee = employee;
		}

		public IEmployee Employee { get; private set; }
	}
}
