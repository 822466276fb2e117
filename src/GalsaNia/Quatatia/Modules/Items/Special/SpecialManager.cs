/*
 * Handles "special" items. As an IProductTemplateExtender registered with the product manager, it
 * turns a template's special.type JSON into a VOSpecialTemplate extension. After initialization it
 * listens for equipment messages. Equipping an item whose template carries an UnlockInventorySlot
 * special unlocks the employee's first locked inventory slot, and unequipping it locks the last
 * unlocked one. Subscriptions are registered with the base service for cleanup.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Special
{
    public class SpecialManager : InitializableService, ISpecialManager, IProductTemplateExtender
    {
        public SpecialManager(IMessageBus bus, IProductManager manager)
            : base(bus)
        {
            // Registration happens at construction, independent of InitializeSelf.
            manager.RegisterProductInfoHandler(this);
        }

        protected override void DeInitializeSelf()
        {

        }

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<EquipmentEquippedMessage>(OnEquipmentEquipped));
            AddSubscribtionForCleanup(_bus.Subscribe<EquipmentUnEquippedMessage>(OnEquipmentUnEquipped));
            IsInitializedSelf = true;
        }

        public void OnEquipmentEquipped(EquipmentEquippedMessage msg)
        {
            // Items without a special extension, or with a different special type, are ignored.
            if (msg.Equipment.Template.ProductTemplate.HasExtensionData<ISpecialTemplate>())
            {
                ISpecialTemplate extData = msg.Equipment.Template.ProductTemplate.GetExtensionData<ISpecialTemplate>();
                if (extData.Type == SpecialType.UnlockInventorySlot)
                {
                    foreach (IEmployeeInventorySlot slot in msg.Employee.Inventory.Slots)
                    {
                        // Only the first locked slot in slot order is unlocked before the loop
                        // stops; if no slot is locked, nothing happens.
                        if (slot.Locked)
                        {
                            UnlockInventorySlot unlockslotCommand = new UnlockInventorySlot(slot, msg.Employee.Inventory);
                            unlockslotCommand.Execute();
                            break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// An INVENTORY special locks the slot just before the first locked slot, which is the last
        /// unlocked slot in front of it, or the last slot when none is locked.
        /// </summary>
        public void OnEquipmentUnEquipped(EquipmentUnEquippedMessage msg)
        {
            if (msg.Equipment.Template.ProductTemplate.HasExtensionData<ISpecialTemplate>())
            {
                ISpecialTemplate extData = msg.Equipment.Template.ProductTemplate.GetExtensionData<ISpecialTemplate>();
                if (extData.Type == SpecialType.UnlockInventorySlot)
                {
                    // Stays null when the first slot is already locked or there are no slots, and
                    // that null is then passed to the lock command.
                    IEmployeeInventorySlot slotBefore = null;
                    foreach (IEmployeeInventorySlot slot in msg.Employee.Inventory.Slots)
                    {
                        if (slot.Locked)
                        {
                            break;
                        }
                        slotBefore = slot;
                    }
                    LockInventorySlotCommand unlockslotCommand = new LockInventorySlotCommand(slotBefore, msg.Employee.Inventory);
                    unlockslotCommand.Execute();
                }
            }
        }


        #region IProductTemplateExtender implementation

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            // Returns null when the JSON has no special key, so ordinary templates get no special
            // extension.
            if (data["special"] != null)
            {
                VOSpecialTemplate tmplate = new VOSpecialTemplate();
                // special.type must exist: if it is missing, the indexer yields null and ToString
                // throws.
                tmplate.Type = EnumConverter<SpecialType>.Convert(data["special"]["type"].ToString(), true);
                return tmplate;
            }
            return null;
        }

        #endregion

        #region IUserProductExtender implementation

        /// <summary>
        /// Specials add no extension data to user products.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Count changes need no handling for specials.
        /// </summary>
        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {

        }
    }
}
