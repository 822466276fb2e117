/*
 * Drives the employee inventory panel by splitting the current employee's slots into a general
 * list and a clothing list. Each list is drawn through a lazily built paged list provider whose
 * UpdateSlot and ResetSlot callbacks fill the slot view models. Setting Employee, Init, the three
 * equipment bus messages and every assign, remove or unlock action all lead to Refresh, which
 * rebuilds both lists from the inventory. Equipping goes through the equipment and dye managers,
 * removal through a RemoveFromSlotCommand, and buying a locked slot through a payment request
 * confirmed in a popup. Refresh clears the shared _slotMarkedLocked flag before filling the
 * general list so UpdateSlot can tell the first locked slot from later ones.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Helper;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public class InventoryWidget : ViewModelBehavior 
	{
		/// <summary>
		/// Page layout configs passed to the two list providers when they are first built, so they
		/// must be set before the first Refresh.
		/// </summary>
		public PagedListConfig InventorySlots;
		public PagedListConfig ClothingSlots;
		
		private IEmployee _employee;
		private PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel> _generalInventoryListProvider;
		private PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel> _clothingInventoryListProvider;
		private IEquipmentManager _equipmentManager;
		private IDyeManager _dyeManager;
		private ISoundManager _soundManager;
		private IPaymentManager _paymentManager;
		/// <summary>
		/// Set by UpdateSlot once it has given a slot the "locked" type, and cleared by Refresh
		/// before the general list is filled.
		/// </summary>
		private bool _slotMarkedLocked;

		/// <summary>
		/// Built on first access, which is when InventorySlots is read. Both providers share the
		/// UpdateSlot and ResetSlot callbacks.
		/// </summary>
		private PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel> GeneralInventoryListProvider
		{
			get
			{
				if (_generalInventoryListProvider == null)
				{
					_generalInventoryListProvider = new PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel>(InventorySlots)
					{
						UpdateDelegate = this.UpdateSlot,
						ResetDelegate = this.ResetSlot
					};
				}

				return _generalInventoryListProvider;
			}
		}

		private PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel> ClothingInventoryListProvider
		{
			get
			{
				if (_clothingInventoryListProvider == null)
				{
					_clothingInventoryListProvider = new PagedListProvider<IEmployeeInventorySlot, InventorySlotViewModel>(ClothingSlots)
					{
						UpdateDelegate = this.UpdateSlot,
						ResetDelegate = this.ResetSlot
					};
				}

				return _clothingInventoryListProvider;
			}
		}

		public IEmployee Employee
		{
			get => _employee;
			// Assigning redraws the panel at once. A null employee clears both lists.
			set
			{
				_employee = value;
				Refresh();
			}
		}
		
		protected override void registerServices()
		{
			base.registerServices();
			_equipmentManager = _serviceLocator.GetService<IEquipmentManager>();
			_dyeManager = _serviceLocator.GetService<IDyeManager>();
			_soundManager = _serviceLocator.GetService<ISoundManager>();
			_paymentManager = _serviceLocator.GetService<IPaymentManager>();
		}

		protected override void Init()
		{
			base.Init();
			// The subscriptions are registered for cleanup, and all three messages end in Refresh.
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentChangedMessage>(OnEquipmentChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentEquippedMessage>(OnEquipmentEquippedMessage));
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentUnEquippedMessage>(OnEquipmentUnEquippedMessage));
			Refresh();
		}

		protected override void DeInit()
		{
			base.DeInit();
			// Closing the panel also publishes a request to hide the EmployeeChooseJobMenu context
			// menu.
			_bus.Publish(new HideContextMenuMessage(this, typeof(EmployeeChooseJobMenu)));
		}

		public void AssignEquipment(IUserProduct product)
		{
			// Only unlocked slots without equipment qualify, and the first one in inventory order
			// is used, so this path never reaches the locked branch of AssignEquipmentToSlot.
			var emptySlots = Employee.Inventory.Slots.Where(slot => slot.Equipment == null && !slot.Locked);
			var enumerable = emptySlots as IList<IEmployeeInventorySlot> ?? emptySlots.ToList();

			var useSlot = enumerable.FirstOrDefault();
			if (useSlot != null)
			{
				AssignEquipmentToSlot(useSlot, product);
			}
			else
			{
				// When there is no free unlocked slot, the full-inventory popup is shown instead
				// of assigning anything.
				_bus.Publish((ShowPopupMessage) new ShowTextMessage(
					this,
					Loca.Get("inventory_slot_full_popup_content"),
					Loca.Get("inventory_slot_full_popup_title")));
			}
		}
		
		public void AssignEquipmentToSlot(IEmployeeInventorySlot useSlot, IUserProduct product)
		{
			// Empty stacks and products without IEquipment extension data are ignored, and no
			// Refresh follows.
			if (product.Count <= 0 || !product.HasExtensionData<IEquipment>())
				return;

			if (!useSlot.Locked)
			{
				_equipmentManager.AssignEquipmentToSlot(useSlot, product.GetExtensionData<IEquipment>(), _employee);
			}
			else
			{
				var pm = _serviceLocator.GetService<IPaymentManager>();
				// The buy option index grows as slots are unlocked. With 3 locked slots i is 3 - 3
				// + 1 = 1, and with 1 locked slot it is 3, so the keys run from
				// unlock_inventory_slot_1 to unlock_inventory_slot_3.
				var i = 3 - Employee.Inventory.Slots.Count(s => s.Locked) + 1;
				var cost = pm.GetBuyOption($"unlock_inventory_slot_{i}");
				NotificationButton[] buttons =
				{
					new NotificationButton(Loca.Get("alert_button_buy_inventory_slot"),
						notification =>
						{
							// The purchase request is built only when the buy button is pressed,
							// and the payment runs only after the confirmation popup is accepted.
							var request = new BuyInventorySlotRequest(useSlot, _employee.Inventory, cost);
							
							request.ShowConfirmationPopup(
								Loca.Get("buy_inventory_slot_popup_title"),
								Loca.Get("buy_inventory_slot_popup_content"),
								_ => { pm.ExecuteRequest(request); },
								"berateradon");
						}),
					new NotificationButton(Loca.Get("alert_button_ok"))
				};
				_bus.Publish((ShowPopupMessage)new ShowTextMessage(
					this,
					Loca.Get("inventory_slot_full_popup_content"),
					Loca.Get("inventory_slot_full_popup_title"),
					null,
					buttons));
			}

			// Refresh runs in both branches, including when only the locked-slot popup was shown.
			Refresh();
		}
		public void AssignDyeToSlot(IEmployeeInventorySlot slot, IUserProduct product)
		{
			// Dye data is read from the product template rather than the product, and no Refresh
			// follows here.
			if (product.Count <= 0 || !product.ProductTemplate.HasExtensionData<IDyeTemplate>())
				return;

			_dyeManager.AssignDyeToSlot(slot, product.ProductTemplate.GetExtensionData<IDyeTemplate>(), _employee);
		}

		private void Refresh() {
			// An inactive panel, or one with no employee or no inventory, shows empty lists.
			if (Employee == null || Employee.Inventory == null || !gameObject.activeSelf) {
				GeneralInventoryListProvider.UpdateData(new List<IEmployeeInventorySlot>());
				ClothingInventoryListProvider.UpdateData(new List<IEmployeeInventorySlot>());
			} else {
				// The flag is cleared before each general-list fill so that UpdateSlot marks only
				// the first locked slot it sees as "locked".
				_slotMarkedLocked = false;
				GeneralInventoryListProvider.UpdateData(Employee.Inventory.Slots.Where(each => each.Locked == true));
				_slotMarkedLocked = false;
				GeneralInventoryListProvider.UpdateData(Employee.Inventory.Slots.Where(each => each.Categories.Count() == 0));
				// The clothing list holds the slots whose categories include Clothing.
				ClothingInventoryListProvider.UpdateData(Employee.Inventory.Slots.Where(each => each.Categories.Contains(ProductCategory.Clothing)));
			}
		}

		public void OnRemoveEquipment(GameObject go)
		{
			var vm = go.GetComponent<Binder>().GetViewModel();

			var slotView = vm as InventorySlotViewModel;
			// Clicking an empty slot does nothing.
			if (slotView.Slot.Equipment == null)
			{
				return;
			}

			// The order of checks matters: a working employee blocks removal before warehouse
			// space is checked.
			if (_employee.IsWorking)
			{
				_bus.Publish((ShowPopupMessage)new ShowTextMessage(
					this,
					Loca.Get("inventory_remove_working_popup_content"),
					Loca.Get("inventory_remove_working_popup_title")
				));
			}
			else if (!_equipmentManager.CanMoveToWarehouse(_employee, slotView.Slot.Equipment))
			{
				_equipmentManager.ShowNoSpaceLeftMessage();
			}
			else
			{
				Remove(slotView);
			}
		}

		private void Remove(InventorySlotViewModel vm)
		{
			var remove = new RemoveFromSlotCommand(
				_equipmentManager,
				vm.Slot,
				Employee);

			// The command runs before Refresh so the rebuilt lists show the emptied slot, and the
			// sound plays afterwards.
			remove.Execute();
			Refresh();

			_soundManager.PlaySound("accept_order");
		}

		public void OnInventorySlotClicked(GameObject go)
		{
			var vm = go.GetComponent<Binder>().GetViewModel();
			var slot = vm as InventorySlotViewModel;
			// A locked slot offers a purchase using the same index rule as AssignEquipmentToSlot.
			// An unlocked slot asks for the warehouse to open.
			if (slot.Slot.Locked)
			{
				var count = _employee.Inventory.Slots.Count(s => s.Locked);
				var i = 3 - count + 1;
				var cost = _paymentManager.GetBuyOption("unlock_inventory_slot_" + i);
				var request = new BuyInventorySlotRequest(slot.Slot, _employee.Inventory, cost);
				
				request.ShowConfirmationPopup(
					Loca.Get("buy_inventory_slot_popup_title"),
					Loca.Get("buy_inventory_slot_popup_content"),
					_ =>
					{
						_paymentManager.ExecuteRequest(request);
						// Refresh runs only after the payment request has been executed.
						Refresh();
					},
					"berateradon");
			}
			else
			{
				_bus.Publish(new WarehouseOpenMessage(this));
			}
		}
		
		private void UpdateSlot(InventorySlotViewModel slot, IEmployeeInventorySlot data)
		{
			slot.Inventory = this;
			slot.Slot = data;

			// LockedType is empty for a null slot, "locked" for the first locked slot since the
			// flag was last cleared, and "unlocked" for all others. With three locked slots, only
			// the first shows "locked".
			if (data == null)
			{
				slot.LockedType = string.Empty;
			}
			else if (data.Locked && !_slotMarkedLocked)
			{
				slot.LockedType = "locked";
				_slotMarkedLocked = true;
			}
			else
			{
				slot.LockedType = "unlocked";
			}
		}

		private void ResetSlot(InventorySlotViewModel slot)
		{
			// Only the slot reference is cleared. Inventory and LockedType keep their old values
			// until the next UpdateSlot.
			slot.Slot = null;
		}

		private void OnEquipmentChanged(EquipmentChangedMessage msg)
		{
			Refresh();
		}

		private void OnEquipmentEquippedMessage(EquipmentEquippedMessage msg)
		{
			// Refresh must come first, because it rebuilds the lists and, through the provider
			// properties, creates both backing fields before they are searched below.
			Refresh();
			// The slot view showing the equipped slot is looked up in the general list, then in
			// the clothing list, and is animated if found.
			var slotView = _generalInventoryListProvider.GetComponents().FirstOrDefault(e => e.Slot == msg.Slot);
			if (slotView == null)
			{
				slotView = _clothingInventoryListProvider.GetComponents().FirstOrDefault(e => e.Slot == msg.Slot);
			}
			
			if (slotView != null)
				slotView.Animate();
		}

		private void OnEquipmentUnEquippedMessage(EquipmentUnEquippedMessage msg)
		{
			Refresh();
		}
	}
}
