/*
 * Handles dropping a user product onto a repair equipment slot. A drop is allowed only when the
 * parent repair window lists a repairing whose equipment id matches the product id. A drop then
 * invokes the configured action with the slot and the product, and hover feedback appears only
 * when the slot is present and unlocked.
 */
using System;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine.EventSystems;

using GalsaNia.Quatatia.Modules.Repair.UI;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
	public class DropOnRepairSlotHandler:DropEquipmentHandler
	{
		public EquipmentSlotViewModel SlotViewModel;

		public DropOnRepairSlotHandler()
		{
		
		}

		protected override bool MayDrop (IUserProduct product)
		{
			var window=gameObject.GetComponentInParent<RepairWindow>();
			return window.GetRepairingsforBuilding ().Any (r => r.EquipmentId == product.ProductId);
				
		}

		protected override void InternalDrop (PointerEventData eventData, IUserProduct droppedObject)
		{
			if (Action != null && SlotViewModel!=null) {
				Action.Invoke(Action.functionName,SlotViewModel.Slot,droppedObject);
			}
		}



		protected override void InternalPointerEnter (PointerEventData eventData, IUserProduct droppedObject)
		{

			if (SlotViewModel != null && !SlotViewModel.Slot.Locked) {
				base.InternalPointerEnter (eventData, droppedObject);
			}
		}
	}
}
