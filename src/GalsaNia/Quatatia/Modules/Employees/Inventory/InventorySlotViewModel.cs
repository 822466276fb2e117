/*
 * UI view model for one employee inventory slot. Assigning Slot redraws the product image, the
 * durability percentage and the lock icon. The view model also acts as a drag source for the
 * equipped item. InventorySlotData is the drag payload, pairing the employee with the slot.
 */
using System;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class InventorySlotViewModel : ViewModelBehavior, IDragObjectDataProvider
	{
		public ProductImage Image;
		public Text Durability;
		public Image Locked;
		public Animation Animation;

		private IEmployeeInventorySlot _slot;

		public IEmployeeInventorySlot Slot
		{
			get { return _slot; }
			set
			{
				_slot = value;
				Refresh();
			}
		}

		public InventoryWidget Inventory { get; set; }
		public string LockedType { get; set; }

		/// <summary>
		/// The parent layout is marked for rebuild before anything else, because the slot may be
		/// hidden or shown below and change the layout. A null Slot hides the whole object.
		/// </summary>
		protected virtual void Refresh()
		{
			RectTransform parent = GetComponentInParent<RectTransform>();
			if (parent != null)
			{
				LayoutRebuilder.MarkLayoutForRebuild(parent);
			}

			if (Slot == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);

			if (Image != null)
			{
				Image.gameObject.SetActive(true);

				if (Slot.Equipment != null)
				{
					Image.Product = Slot.Equipment.Template.ProductTemplate;
				}
				else
				{
					Image.Product = null;
				}
			}

			if (Durability != null)
			{
				Durability.gameObject.SetActive(Slot.Equipment != null);

				if (Slot.Equipment != null)
				{
					// Shows current durability as a share of the template's durability, times 100
					// and rounded up with Math.Ceiling.
					Durability.text = Math.Ceiling(Slot.Equipment.Durability / Slot.Equipment.Template.Durability * 100) + "%";
				}
			}

			if (Locked != null)
			{
				Locked.gameObject.SetActive(Slot.Locked);
			}
		}


		public void OnClick()
		{
		}

		public object DragSource
		{
			// Empty or locked slots offer no drag payload, so they cannot be dragged.
			get { return Slot.Equipment == null || Slot.Locked ? null : new InventorySlotData(Inventory.Employee, Slot); }
		}

		public Transform DragObjectPosition
		{
			get { return gameObject.transform; }
		}

		public DragDropControle DragControle
		{
			// A new control is built on every read, with scrolling at the border disabled.
			get { return new DragDropControle(this) {ShouldScrollAtBorder = false}; }
		}

		public Sprite Sprite
		{
			// Needs Image to be assigned; the sprite follows whatever product Refresh last put on
			// it.
			get { return ProductUtils.GetProductImageSprite(Image.Product); }
		}

		public void Animate()
		{
			Animation.PlayQueued("InventorySlot");
		}
	}

	public class InventorySlotData
	{
		public IEmployee Employee;
		public IEmployeeInventorySlot Slot;

		public InventorySlotData(IEmployee employee, IEmployeeInventorySlot slot)
		{
			Employee = employee;
			Slot = slot;
		}
	}
}
