/*
 * Drop target for inventory slot data that accepts every dropped slot without any check.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
namespace GalsaNia.Assets.Quatatia.Modules.Items.Products.Scripts
{
	public class DropInventorySlotHandler: DropHandler<InventorySlotData>
	{
		protected override bool MayDrop (InventorySlotData droppedObject)
		{
			return true;
		}
	}
}
