/*
 * Game entity module that decides whether an employee has reached the end of its lifespan. When
 * asked to act, it moves the employee's equipped items to the warehouse and shows a death popup.
 * The employee is removed only through the popup's OK button, which calls RemoveEmployee.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	public class EmployeeDeathModule : IGameEntityModule
	{
		private EmployeeDataProvider _employee;
		private IEmployeeManager _employeeManager;
		private IMessageBus _messageBus;
		
		public EmployeeDeathModule(EmployeeDataProvider employee, IMessageBus messageBus, IEmployeeManager employeeManager)
		{
			_employee = employee;
			_messageBus = messageBus;
			_employeeManager = employeeManager;
		}

		public GameEntity Owner
		{
			get;
			set;
		}

		public bool CheckDeath(bool executeImmediately = true)
		{
			// A working employee is never reported dead here, even past its lifespan.
			if (_employee.IsWorking)
				return false;

			// An age equal to the lifespan counts, so Age 80 with LifeSpan 80 is dead. With
			// executeImmediately false, the method only reports true and has no side effects.
			if (_employee.Data.Age >= _employee.Data.LifeSpan)
			{
				if (executeImmediately)
				{
					var inventory = _employee.Owner.GetModule<EmployeeInventoryModule>().Inventory;
					var slots = inventory.Slots.Where(s => s.Equipment != null);

					var equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager>();
					foreach (var slot in slots)
					{
						// Each equipped item is moved to the warehouse, with null passed as the
						// first argument.
						equipmentManager.MoveToWarehouse(null, slot.Equipment);
					}
				
					NotificationButton[] buttons = {new NotificationButton(Loca.Get("alert_button_ok"), RemoveEmployee)};
					var notificationData = new EmployeeDeathNotificationData(_employee);
					var notificationConfig = new NotificationConfig(typeof(EmployeeDeathNotification), buttons, notificationData);
					_messageBus.Publish(new ShowPopupMessage(this, notificationConfig));
				}
				
				return true;
			}
			
			return false;
		}

		public void RemoveEmployee(INotification notification)
		{
			_employeeManager.RemoveEmployee(_employee);
		}
	}
}
