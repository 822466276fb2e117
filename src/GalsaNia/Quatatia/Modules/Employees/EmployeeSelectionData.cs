/*
 * Notification payload implementing INotificationData, carrying a title, text, a popup priority, a
 * flag for showing it in a foreign park, and a set of employees.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeSelectionData : INotificationData
	{
		public string Title { get; set; }
		public string Content { get; set; }

		public PopupPriority Priority { get; set; }

		public bool ShowInForeignPark { get; set; }

		public IEnumerable<IEmployee> Employees { get; set; }
	}
}
