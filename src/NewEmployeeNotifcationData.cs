/*
 * Notification payload for a new employee, holding that employee and the employee manager looked
 * up through the service locator at construction; other notification fields are set afterwards.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Notifications;

public class NewEmployeeNotifcationData : INotificationData
{
	public IEmployee Employee;
    public NewEmployeeNotifcationData(IEmployee employee)
	{
		EmployeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
		Employee = employee;
    }

	public IEmployeeManager EmployeeManager { get; private set; }

	public string Title { get; set; }

	public string Content { get; set; }

	public PopupPriority Priority { get; set; }

	public bool ShowInForeignPark { get; set; }
}
