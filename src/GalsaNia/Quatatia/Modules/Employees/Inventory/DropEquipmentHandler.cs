/*
 * Drop handler that accepts a dragged user product only when it carries IEquipment extension data;
 * all other drop behaviour is inherited from DropProductHandler.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DragDrop;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class DropEquipmentHandler : DropProductHandler
	{
		protected override bool MayDrop(IUserProduct product)
		{
			return ((IExtensionDataProvider)product).HasExtensionData<IEquipment>();
		}
	}
}
