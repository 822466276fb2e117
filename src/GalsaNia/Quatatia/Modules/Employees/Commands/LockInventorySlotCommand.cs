/*
 * Locks an employee inventory slot and, if the slot holds equipment, unequips it through a
 * RemoveFromSlotCommand. It then reports the slot id and the owning employee's id.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
	public class LockInventorySlotCommand : AbstractCommand
	{
		private IEmployeeInventorySlot _slot;
		private IEmployeeInventory _inventory;

		public LockInventorySlotCommand(IEmployeeInventorySlot slot, IEmployeeInventory inventory)
		{
			_slot = slot;
			_inventory = inventory;
		}

		protected override void ExecuteCommand()
		{
			// The flag is set before removal, so the slot is already locked while the remove
			// command runs. That command is executed directly inside this one.
			_slot.Locked = true;
			if (_slot.Equipment != null)
			{
				var cmd = new RemoveFromSlotCommand(ServiceLocator.Instance.GetService<IEquipmentManager>(), _slot, _inventory.Employee);
				cmd.Execute();
			}
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("slot_id", _slot.Id);
			data.Add("employee_id", _inventory.Employee.Id);
		}

		public override string CommandName
		{
			get
			{
				return "lockInventorySlot";
			}
		}
	}
}
