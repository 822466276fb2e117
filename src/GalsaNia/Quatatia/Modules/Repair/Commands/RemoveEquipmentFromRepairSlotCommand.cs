/*
 * Takes a piece of equipment out of a repair slot as soon as the command is added, not when it
 * executes. The item goes back to the warehouse, its repairing entry is removed from the slot, and
 * the inventory slot is emptied. One frame later a change message is published with the repair
 * slot, the inventory slot and the removed item. The equipment id saved on add is what
 * AddTransferData sends.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class RemoveEquipmentFromRepairSlotCommand:AbstractCommand
	{
		IEquipmentManager _equipmentManager;
		IEmployeeInventorySlot _equipmentSlot;
		IRepairSlot _repairSlot;
			
		private string _equipmentId;
		IEquipment _equipment;

		public RemoveEquipmentFromRepairSlotCommand (IEquipmentManager equipmentManager,IEmployeeInventorySlot equipmentSlot,IRepairSlot repairSlot)
		{
			_equipmentManager = equipmentManager;
			_equipmentSlot = equipmentSlot;
			_repairSlot = repairSlot;
		}

		/// <summary>
		/// Left empty because all the work happens in OnCommandAdded.
		/// </summary>
		protected override void ExecuteCommand ()
		{
				
		}

		protected override void OnCommandAdded ()
		{
			base.OnCommandAdded ();

			// The item and its id are saved before the slot is cleared below, because the deferred
			// message and the transfer data still need them afterwards.
			_equipment = _equipmentSlot.Equipment;
			_equipmentId = _equipment.EquipmentId;

			_equipmentManager.MoveToWarehouse (null, _equipment);

			_repairSlot.RemoveRepairingForEquipment (_equipment.Template.Id);

			_equipmentSlot.Equipment = null;
			Bootstrap.Instance.WaitTillNextFrame (UpdateEquipmentSlots);
		
		}

		private void UpdateEquipmentSlots(){
			ServiceLocator.Instance. GetService <IMessageBus> ().Publish (new RepairEquipmentChangedMessage (this, _repairSlot, _equipmentSlot, _equipment));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("building_instance_id", _repairSlot.BuildingInstanceId);
			data.Add ("repair_slot_id", _repairSlot.Id);
			data.Add ("equipment_slot_id", _equipmentSlot.Id);
			data.Add ("equipment_template_id", _equipmentId);
		}

		public override string CommandName {
			get {
				return "removeProductFromRepairSlot";
			}
		}

		
	}
}
