/*
 * Bus message for a change to a repair slot's equipment, such as the removal that
 * RemoveEquipmentFromRepairSlotCommand publishes. It carries the repair slot, the inventory slot
 * and the item, all set once in the constructor.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;

namespace GalsaNia.Quatatia.Modules.Repair.Messages
{
	public class RepairEquipmentChangedMessage:MessageBase
	{
		public RepairEquipmentChangedMessage (object sender,IRepairSlot repairSlot,IEmployeeInventorySlot equipmentSlot,IEquipment equipment) :base(sender)
		{
			RepairSlot = repairSlot;
			EquipmentSlot = equipmentSlot;
			Equipment = equipment;


		}

		public IRepairSlot RepairSlot {
			get;
			private set;
		}

		public IEmployeeInventorySlot EquipmentSlot {
			get;
			private set;
		}

		public IEquipment Equipment {
			get;
			private set;
		}
	}
}
