/*
 * Unlocks an employee inventory slot by clearing its Locked flag and reports the slot id along
 * with the owning employee's id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
	public class UnlockInventorySlot : AbstractCommand
	{
		private IEmployeeInventorySlot _slot;
		private IEmployeeInventory _inventory;

		public UnlockInventorySlot(IEmployeeInventorySlot slot, IEmployeeInventory inventory)
		{
			_slot = slot;
			_inventory = inventory;
		}

		protected override void ExecuteCommand()
		{
			// Unlike locking, nothing is equipped or removed here; the slot only becomes usable
			// again.
			_slot.Locked = false;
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
				return "unlockInventorySlot";
			}
		}
	}
}
