/*
 * Pays to unlock one more equipment slot in a repair building. The base payment request handles
 * the price, and the base is given the value 1. After the base execution, the given inventory slot
 * is marked unlocked. The transfer data adds the building instance id, repair slot id and
 * equipment slot id to the base data, under the command name "buyNextRepairEquipmentSlot".
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class BuyEquipmentSlotRequest : BasePaymentRequest<BuyEquipmentSlotRequest>
	{
		private IRepairSlot  _repairSlot;
		private IEmployeeInventorySlot _equipmentSlot;

		public BuyEquipmentSlotRequest(IRepairSlot repairSlot, IEmployeeInventorySlot equipmentSlot, IBasePrice price) : base(price, 1)
		{
			_repairSlot = repairSlot;
			_equipmentSlot = equipmentSlot;
		}
		
		public override string CommandName {
			get { return "buyNextRepairEquipmentSlot"; }
		}
		
		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();
			// Unlocking happens only after the base payment execution has returned.
			_equipmentSlot.Locked = false;
		}
		
		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();
		}
		
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			// Base data goes first, so these keys are added on top of the payment fields.
			base.AddTransferData(data);
			data.Add("building_instance_id", _repairSlot.BuildingInstanceId);
			data.Add("repair_slot_id", _repairSlot.Id);
			data.Add("equipment_slot_id", _equipmentSlot.Id);
		}
	}
}
