/*
 * Bus message carrying the employee, inventory slot and equipment involved when an item is taken
 * off; all three are set once in the constructor and can only be read afterwards.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class EquipmentUnEquippedMessage : MessageBase
    {
	    public EquipmentUnEquippedMessage(object sender, IEmployee employee, IEmployeeInventorySlot slot, IEquipment equipment) : base(sender)
	    {
	        this.Employee = employee;
	        this.Slot = slot;
	        this.Equipment = equipment;
	    }

	    public IEmployee Employee { get; private set; }
	    public IEmployeeInventorySlot Slot { get; private set; }
	    public IEquipment Equipment { get; private set; }
    }
}
