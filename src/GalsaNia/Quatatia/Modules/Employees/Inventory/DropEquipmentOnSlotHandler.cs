/*
 * Equipment drop handler bound to one inventory slot view. A drop invokes the configured Action
 * with the slot and the dropped product, and hover feedback runs only over an unlocked slot.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class DropEquipmentOnSlotHandler : DropEquipmentHandler
	{
		public InventorySlotViewModel SlotViewModel;

		protected override bool MayDrop(IUserProduct product)
		{
			return base.MayDrop(product);
		}

		protected override void InternalDrop(PointerEventData eventData, IUserProduct droppedObject)
		{
			// Nothing happens when either Action or SlotViewModel is unset; otherwise the method
			// named by functionName receives the slot and the product as its two arguments.
			if (Action != null && SlotViewModel != null)
			{
				Action.Invoke(Action.functionName, new object[] {SlotViewModel.Slot, droppedObject});
			}
		}

		protected override void InternalPointerEnter(PointerEventData eventData, IUserProduct droppedObject)
		{
			// Locked slots get no hover feedback from the base handler.
			if (SlotViewModel != null && !SlotViewModel.Slot.Locked)
			{
				base.InternalPointerEnter(eventData, droppedObject);
			}
		}
	}
}
