/*
 * Runs the window where equipment is placed into a building's repair slot before a repair is
 * planned. OnAwake builds the two list providers, and Init relies on them through
 * RefreshEquipmentSlots. Init reads the building data from the window action, takes the repair
 * slot from the owner's RepairEntityModule, loads the repairings allowed for the building
 * template, sets the localized title and fills the lists. Assigning equipment runs
 * AddEquipmentToRepairSlotCommand, clicking a locked slot offers a paid unlock, and PlanRepairing
 * executes PlanRepairingCommand and closes the window. Closing also publishes
 * CloseWarehouseMessage, and a WarehouseClosedMessage closes this window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Repair.Commands;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Binder = GalsaNia.Core.DataBinding.Binder;

namespace GalsaNia.Quatatia.Modules.Repair.UI
{
    public class RepairWindow : BaseWindow<RepairWindowAction>
    {
        public Button StartButton;
        public ListConfig ResourcesNeededListConfig;
        public ListConfig EquipmentSlotsListConfig;
        public Text TitleText;
        public DropEquipmentHandler DropHandler;

        private IRepairManager _repairManager;
        private ListProvider<ProductUserCount, ProductQuantity> _resourcesNeededListProvider;
        private ListProvider<VOEmployeeInventorySlot, EquipmentSlotViewModel> _equipmentSlotsListProvider;
        private GalsaNia.Quatatia.Park.BuildingDataProvider _buildingData;
        private IRepairSlot _repairSlot;
        private List<ProductUserCount> _resourcesNeeded;
        private IEnumerable<IRepairing> _allowedRepairings;

        protected override void Init()
        {
            base.Init();
            _resourcesNeeded = new List<ProductUserCount>();
            _repairManager = _serviceLocator.GetService<IRepairManager>();
            // Without a window action, everything that needs the building, slot or lists is
            // skipped; the message subscriptions below are still added.
            if (_windowAction != null)
            {
                _buildingData = _windowAction.BuildingData;
                _repairSlot = _buildingData.Owner.GetModule<Repair.RepairEntityModule>().RepairSlot;
                _allowedRepairings = _repairManager.GetRepairingsForBuilding(_buildingData.Template.id.Value);
                TitleText.text = Services.Loca.Get("building_" + _buildingData.Template.id + "_name");
                RefreshEquipmentSlots();
            }

            AddSubscribtionForCleanup(_bus.Subscribe<RepairEquipmentChangedMessage>(OnRepairEquipmentChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<WarehouseClosedMessage>(OnWarehouseClosed));
        }

        public override void OnAwake()
        {
            base.OnAwake();
			
            // The null checks keep existing providers and their bound items if OnAwake runs again.
            if (_resourcesNeededListProvider == null)
            {
                _resourcesNeededListProvider = new ListProvider<ProductUserCount, ProductQuantity>(ResourcesNeededListConfig)
                {
                    UpdateDelegate = UpdateNeededProduct
                };
            }
			
            if (_equipmentSlotsListProvider == null)
            {
                _equipmentSlotsListProvider = new ListProvider<VOEmployeeInventorySlot, EquipmentSlotViewModel>(EquipmentSlotsListConfig)
                {
                    UpdateDelegate = UpdateEquipmentSlot
                };
            }
        }

        public IEnumerable<IRepairing> GetRepairingsforBuilding()
        {
            // Queries the repair manager on each call rather than returning the list loaded in
            // Init.
            return _repairManager.GetRepairingsForBuilding(_buildingData.Template.id.Value);
        }

        public override void OnCloseClicked()
        {
            base.OnCloseClicked();
			
            _bus.Publish(new CloseWarehouseMessage(this));
        }

        private void OnWarehouseClosed(WarehouseClosedMessage msg)
        {
            // Reuses the normal close path, so this window's close handling runs as if its close
            // button had been clicked.
            OnCloseClicked();
        }

        private void UpdateEquipmentSlot(EquipmentSlotViewModel slot, IEmployeeInventorySlot data)
        {
            // The slot view model receives the repair slot once, on its first update.
            if (slot.RepairSlot == null)
            {
                slot.RepairSlot = _repairSlot;
            }

            slot.Slot = data;

            // Every row update sets the start button the same way: it is usable only when the slot
            // has at least one queued repairing.
            if (_repairSlot != null && _repairSlot.Repairings.Count() > 0)
            {
                StartButton.interactable = true;
            }
            else
            {
                StartButton.interactable = false;
            }
        }

        private void RefreshEquipmentSlots()
        {
            _equipmentSlotsListProvider.UpdateData(_repairSlot.EquipmentSlots);
            // Needed products are derived from the slot's repairings, so they are rebuilt together
            // with the slots.
            RefreshNeededProducts();
        }

        private void RefreshNeededProducts()
        {
            var requiredProducts = _repairSlot.GetRequiredProducts();
            _resourcesNeededListProvider.UpdateData(requiredProducts);
        }

        protected void UpdateNeededProduct(ProductQuantity vm, ProductUserCount data)
        {
            vm.ProductCount = data;
        }

        public void OnEquipmentSlotClicked(GameObject go)
        {
            var binder = go.GetComponent<Binder>();
            IViewModel vm = binder.GetViewModel();
            EquipmentSlotViewModel slot = vm as EquipmentSlotViewModel;
            if (slot.Slot.Locked)
            {
                // The slot to unlock is derived from how many are still locked. For example, with
                // 6 max slots, 2 initially unlocked and 3 locked, 6 - 2 - 3 + 2 = 3, so the buy
                // option unlock_repair_equipment_slot_3 and the slot with Id "3" are used. First
                // requires a slot with that Id.
                var numLockedSlots = _repairSlot.EquipmentSlots.Count(s => s.Locked);
                var template = _buildingData.Template.repair_slots.First();
                var slot2remove = (template.MaxEquipmentSlots - template.InitialUnlockedEquipmentSlots - numLockedSlots + 2);
                var paymentManager = _serviceLocator.GetService<IPaymentManager>();
                IPrice price = paymentManager.GetBuyOption("unlock_repair_equipment_slot_" + slot2remove);
                var request = new BuyEquipmentSlotRequest(_repairSlot,
                    _repairSlot.EquipmentSlots.First(s => s.Id == slot2remove.ToString()), price);

                request.ShowConfirmationPopup(Loca.Get("buy_repair_equipment_slot_popup_title"),
                    Loca.Get("buy_repair_equipment_slot_popup_content"),
                    delegate(INotification notification)
                    {
                        paymentManager.ExecuteRequest(request);
                        RefreshEquipmentSlots();
                    }, "berateradon", null, false);
            }

        }

        public void AssignEquipment(IUserProduct product)
        {
            // Takes the first unlocked slot that has no equipment; if none is free, the product is
            // not assigned.
            var emptySlot = _repairSlot.EquipmentSlots.FirstOrDefault(slot => slot.Equipment == null && !slot.Locked);
            if (emptySlot != null)
            {
                AssignEquipmentToSlot(emptySlot, product);
            }
        }

        public void AssignEquipmentToSlot(IEmployeeInventorySlot useSlot, IUserProduct product)
        {
            // Products with no remaining count, or without equipment extension data, are ignored.
            if (product.Count <= 0 || !product.HasExtensionData<IEquipment>())
            {
                return;
            }

            // Only an unlocked, empty slot accepts equipment; the repairing is looked up from the
            // product's template.
            if (!useSlot.Locked && useSlot.Equipment == null)
            {
                var repairing = _repairManager.GetRepairing(product.ProductTemplate);
                var addCommand = new AddEquipmentToRepairSlotCommand(_repairSlot, repairing, _buildingData, product,
                    useSlot);
                addCommand.Execute();

                RefreshEquipmentSlots();
                RefreshNeededProducts();
            }
        }

        public void PlanRepairing()
        {
            // Planning needs at least one queued repairing; otherwise the window stays open and
            // nothing is sent.
            if (_repairSlot.Repairings.Count() > 0)
            {
                var command = new PlanRepairingCommand(_repairSlot, _buildingData);
                command.Execute();

                OnCloseClicked();
            }
        }

        private void OnRepairEquipmentChanged(RepairEquipmentChangedMessage msg)
        {
            Debug.Log("cool, repairequipment changed");
            RefreshEquipmentSlots();
        }
    }
}
