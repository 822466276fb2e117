/*
 * Payment request that buys one inventory slot of an employee. It is sent as the
 * "buyNextInventorySlot" command with the slot and employee ids. It publishes
 * InventorySlotBoughtMessage once the command is added, and unlocks the slot when executed.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class BuyInventorySlotRequest : BasePaymentRequest<BuyInventorySlotRequest>
	{
		private IEmployeeInventorySlot _slot;
		private IEmployeeInventory _inventory;

		public BuyInventorySlotRequest(IEmployeeInventorySlot slot, IEmployeeInventory inventory, IBasePrice price)
			: base(price, 1)
		{
			_slot = slot;
			_inventory = inventory;
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();
			// The slot is unlocked only after the base command execution has run.
			_slot.Locked = false;
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();
			AbstractCommand._messageBus.Publish(new InventorySlotBoughtMessage(this));
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);

			// The server identifies the purchase by these two ids, added after the base payment
			// fields.
			data.Add("slot_id", _slot.Id);
			data.Add("employee_id", _inventory.Employee.Id);
		}

		public override string CommandName
		{
			get { return "buyNextInventorySlot"; }
		}
	}
}
