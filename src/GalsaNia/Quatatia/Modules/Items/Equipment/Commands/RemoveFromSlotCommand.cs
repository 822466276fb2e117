/*
 * Takes the equipment out of an employee's slot and returns it to the warehouse. When the command
 * is added, it moves the item, empties the slot, resets the dye color to None and publishes
 * EquipmentUnEquippedMessage.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;

using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Commands
{
	public class RemoveFromSlotCommand : AbstractCommand
	{
		protected IEmployeeInventorySlot _slot;
		protected IEmployee _employee;

		protected IEquipmentManager _equipmentManager;

		private MongoId _equipmentId;

		public RemoveFromSlotCommand(IEquipmentManager equipmentManager, IEmployeeInventorySlot slot, IEmployee employee) : base()
		{
			_equipmentManager = equipmentManager;
			_employee = employee;
			_slot = slot;

			// The slot must hold equipment at construction; its id is captured now so the transfer
			// data can still name it after the slot is cleared.
			_equipmentId = _slot.Equipment.EquipmentId;
		}

		protected override void ExecuteCommand()
		{
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			var currentEquipment = _slot.Equipment;
			
			_equipmentManager.MoveToWarehouse(_employee, currentEquipment);

			_slot.Equipment = null;
			// Resetting before publishing means DyeManager sees None and undyes the removed
			// clothing type.
			_slot.DyeColor = DyeColor.None;

			_messageBus.Publish(new EquipmentUnEquippedMessage(this, _employee, _slot, currentEquipment));		
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("slot_id", _slot.Id);

			data.Add("employee_id", _employee.Id);

			data.Add("equipment_template_id", this._equipmentId);

		}

		public override string CommandName
		{
			get { return "removeFromEmployeeInventorySlot"; }
		}


	}
}
