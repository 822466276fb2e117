/*
 * Child view model that passes equipment and dye assignments for a slot unchanged to the
 * InventoryWidget held in its Inventory field.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class InventorySubWidget : ViewModelBehavior
	{
		public InventoryWidget Inventory;

		public void AssignEquipmentToSlot(IEmployeeInventorySlot slot, IUserProduct product)
		{
			Inventory.AssignEquipmentToSlot(slot, product);
		}

		public void AssignDyeToSlot(IEmployeeInventorySlot slot, IUserProduct product)
		{
			Inventory.AssignDyeToSlot(slot, product);
		}
	}
}
