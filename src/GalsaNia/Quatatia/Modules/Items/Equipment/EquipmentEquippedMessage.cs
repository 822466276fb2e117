/*
 * Message published by the equip and exchange commands after a slot receives equipment, naming the
 * employee, the slot and the slot's new equipment.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
	public class EquipmentEquippedMessage : MessageBase
	{
		public EquipmentEquippedMessage(object sender, IEmployee employee, IEmployeeInventorySlot slot,  IEquipment equipment) : base(sender)
		{
			this.Employee = employee;
			this.Slot = slot;
			this.Equipment = equipment;
		}
		
		/// <summary>
		/// All three properties are set once in the constructor and cannot be changed by receivers.
		/// </summary>
		public IEmployee Employee { get; private set; }
		public IEmployeeInventorySlot Slot { get; private set; }
		public IEquipment Equipment { get; private set; }
	}
}
