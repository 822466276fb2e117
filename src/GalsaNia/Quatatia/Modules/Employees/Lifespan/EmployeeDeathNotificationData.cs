/*
 * Popup data for an employee's death. At construction it takes the employee manager from the
 * global service locator and fetches the employee by the provider's data id.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	public class EmployeeDeathNotificationData : INotificationData
	{
		public IEmployee Employee;

		public EmployeeDeathNotificationData(EmployeeDataProvider employee)
		{
			EmployeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
			Employee = EmployeeManager.GetEmployee(employee.Data.Id);
		}

		public IEmployeeManager EmployeeManager { get; private set; }

		public string Title { get; set;}

		public string Content { get; set;}

		public PopupPriority Priority { get; set; }

		public bool ShowInForeignPark { get; set; }
	}
}
