/*
 * UI view model for one equipment slot in the repair window, together with the drag payload type
 * it produces. Setting Slot redraws the view: a null slot hides the object. Otherwise the image,
 * the durability percentage and the lock icon follow the slot's equipment and lock state. As a
 * drag source it hands out a RepairSlotData pairing the repair slot with the inventory slot, but
 * only while the slot holds equipment.
 */
using System;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Input.DragDrop;


using UnityEngine.UI;
using GalsaNia.Scripts.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
	public class EquipmentSlotViewModel:ViewModelBehavior,IDragObjectDataProvider
	{
		public ProductImage Image;
		public Text Durability;
		public Image Locked;
		public Animation Animation;

		private IEmployeeInventorySlot _slot;

		public EquipmentSlotViewModel ()
		{
		}

		public IEmployeeInventorySlot Slot {
			get {
				return _slot;
			}
			set {
				_slot = value;
				Refresh ();
			}
		}

		/// <summary>
		/// Set from outside and read only when building the drag source payload.
		/// </summary>
		public IRepairSlot RepairSlot {
			get;
			set;
		}


		protected virtual void Refresh(){
			if (Slot == null) {
				this.gameObject.SetActive (false);
			} else {
				this.gameObject.SetActive (true);

				if (this.Image != null) {
					this.Image.gameObject.SetActive (true);


					if (Slot.Equipment != null) {
						this.Image.Product = Slot.Equipment.Template.ProductTemplate;
					} else {
						this.Image.Product = null;
					}
				}
				if (this.Durability != null) {
					this.Durability.gameObject.SetActive (Slot.Equipment != null);

					if (Slot.Equipment != null) {
						// Shows current durability over the template maximum as a percentage,
						// rounded up by Math.Ceiling.
						this.Durability.text = Math.Ceiling(Slot.Equipment.Durability / Slot.Equipment.Template.Durability * 100) + "%";
					}
				}
				if (this.Locked != null) {
					this.Locked.gameObject.SetActive (Slot.Locked);
				}
			}
		}

		#region IDragObjectDataProvider implementation

		public DragDropControle DragControle {
			get {
				return new DragDropControle (Slot.Equipment)
				{ ShouldScrollAtBorder=false };
			}
		}

		public UnityEngine.Transform DragObjectPosition {
			get {
				return this.gameObject.transform;
			}
		}


		public object DragSource {
			get {
			
				return Slot.Equipment==null?null:new RepairSlotData(RepairSlot,Slot);
			}
		}



		public Sprite Sprite {
			get {
				return ProductUtils.GetProductImageSprite (Image.Product);
			}
		}

		public void Animate(){
			Animation.PlayQueued("InventorySlot");
		}
		#endregion
	}




	/// <summary>
	/// Drag payload that names both the repair slot and the equipment slot inside it.
	/// </summary>
	public class RepairSlotData{
		public IRepairSlot RepairSlot;
		public IEmployeeInventorySlot EquipmentSlot;

		public RepairSlotData(IRepairSlot repairSlot,IEmployeeInventorySlot equipmentSlot){
			this.RepairSlot=repairSlot;
			this.EquipmentSlot=equipmentSlot;
		}
	}
}
