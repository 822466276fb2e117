/*
 * Keeps the equipment templates and per-product warehouse equipment entries, which are built while
 * product data is parsed through the IProductTemplateExtender callbacks, and moves equipment
 * between employee inventory slots and the warehouse. Registered ISpecificEquipmentManager
 * instances decide which products count as equipment, add their own extension data to templates
 * and copies, and are told when items are equipped or unequipped. Durability is tracked per
 * warehouse product as an average over its stacked count. When it reaches zero on an employee, a
 * repair popup appears, and declining it clears the slot. Managers must be registered before
 * product data is parsed, because IsEquipment asks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Effects;
using GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tasks;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Tasks;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Alvario.Stonies.Modules.Equipment;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class EquipmentManager : IEquipmentManager, IProductTemplateExtender
    {
        /// <summary>
        /// Filled by GetExtensionData as product templates are parsed and cleared on
        /// de-initialization; lookups by id take the first match.
        /// </summary>
        private readonly List<IEquipmentTemplate> _templates;
        /// <summary>
        /// Consulted in registration order, and not cleared on de-initialization, unlike the
        /// template and warehouse lists.
        /// </summary>
        private readonly List<ISpecificEquipmentManager> _managers;
        private readonly IProductManager _productManager;
        private readonly IMessageBus _messageBus;

        /// <summary>
        /// One entry per warehouse product, with EquipmentId equal to the product id; its
        /// Durability is the average over all stacked units.
        /// </summary>
        private readonly List<IEquipment> _warehouseEquipments;

        private ISoundManager _soundManager;
        private IEmployeeManager _employeeManager;

        public EquipmentManager(IProductManager productManager, IMessageBus bus, ITaskFactory taskFactory, ISoundManager soundManager, IEmployeeManager employees)
        {
            _productManager = productManager;
            _managers = new List<ISpecificEquipmentManager>();
            _templates = new List<IEquipmentTemplate>();

            _messageBus = bus;	// message-bus
            _soundManager = soundManager;
            _employeeManager = employees;

            // On de-initialization only the templates and warehouse entries are dropped;
            // registered managers stay.
            _messageBus.Subscribe<DeInitializeApplicationMessage>(OnDeInit);

            _warehouseEquipments = new List<IEquipment>();

            // Registers this object as extender, so the product manager calls the GetExtensionData
            // overloads while loading templates and user products.
            _productManager.RegisterProductInfoHandler(this);

            // Builds a counting task whose target is the "amount" parameter parsed as float; the
            // progress, trigger and icon all use the "product_id" parameter, and the action runs
            // CreateTaskAction.
            taskFactory.AddTaskCreationHandler("equip", (taskParams, startCount, active) =>
            {
                var task = new CountingTask(float.Parse(taskParams["amount"]), startCount, active,
                    new EquipProgress(taskParams["product_id"]));
                task.AddTrigger(new EquipTrigger(bus, taskParams["product_id"]));
                task.IconProvider = new ProductTaskIconProvider(taskParams["product_id"]);
                task.Action = CreateTaskAction;
                return task;
            });
        }


        private void OnDeInit(DeInitializeApplicationMessage msg)
        {
            _templates.Clear();
            _warehouseEquipments.Clear();
        }


        private void CreateTaskAction(ITask task)
        {
            // Resolves the template from the task's product_id at the moment the action runs, then
            // hands it to the warehouse-based equip action.
            var action = new EquipProductTaskAction(_productManager.GetTemplate(task.TaskParams["product_id"]), _messageBus, _productManager.GetWarehouse());
            action.Do();
        }

        public void RegisterManager(ISpecificEquipmentManager manager)
        {
            _managers.Add(manager);
        }

        public IEnumerable<IEquipmentTemplate> GetTemplates()
        {
            return _templates;
        }

        public IEquipmentTemplate GetTemplate(string id)
        {
            return _templates.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Builds a fresh equipment object with the id, template and durability of the warehouse
        /// entry, then lets each manager attach its extension data; the warehouse entry itself is
        /// left as it was.
        /// </summary>
        public IEquipment CreateEquipmentFromWarehouse(IEquipment warehouseEquipment)
        {
            var result = new VOEquipment {EquipmentId = warehouseEquipment.EquipmentId, Template = warehouseEquipment.Template, Durability = warehouseEquipment.Durability};

            foreach (var manager in _managers)
            {
                var extension = manager.GetExtensionData(result, warehouseEquipment.Template);
                if (extension != null)
                {
                    result.AddExtensionData(extension);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates and stores the warehouse entry for a product; the template is looked up with the
        /// product id as template id, so Template stays unset if no template with that id has been
        /// parsed yet.
        /// </summary>
        private IEquipment AddWarehouseEquipment(IUserProduct product, float durability)
        {
            var equipment = new VOEquipment {EquipmentId = product.ProductId, Durability = durability};
            _warehouseEquipments.Add(equipment);

            SetTemplateForEquipment(equipment);

            return equipment;
        }

        /// <summary>
        /// Checks only for warehouse room for one unit of the equipment's product; the check does
        /// not use the employee argument.
        /// </summary>
        public bool CanMoveToWarehouse(IEmployee employee, IEquipment equipment)
        {
            var productCounts = new[]
            {
                new ProductCount
                {
                    Product = equipment.Template.ProductTemplate,
                    Count = 1
                }
            };
            return _productManager.HasWarehouseSpace(productCounts);
        }

        public void ShowNoSpaceLeftMessage()
        {
            _productManager.ShowNoSpaceLeftMessage();
        }

        public void MoveToWarehouse(IEmployee employee, IEquipment equipment)
        {
            // Equipment with no durability left is not returned to stock, but it is still
            // unequipped below when an employee is given.
            if (equipment.Durability > 0f)
            {
                var warehouse = GetWarehouseEquipment(equipment.EquipmentId);
                // First unit of this product in the warehouse: after AddProduct the code expects a
                // warehouse entry to exist, and gives it the returned item's durability.
                if (warehouse == null)
                {
                    _productManager.AddProduct(equipment.Template.ProductTemplate, 1);
                    warehouse = GetWarehouseEquipment(equipment.EquipmentId);
                    warehouse.Durability = equipment.Durability;
                }
                else
                {
                    // Count and durability are read before AddProduct and the average is written
                    // after it, so the stored value is the weighted mean; for example, 3 units at
                    // 50 plus one at 90 give (50*3 + 90)/4 = 60.
                    var count = _productManager.GetProductCount(equipment.EquipmentId);
                    var oldDurab = warehouse.Durability;
                    _productManager.AddProduct(equipment.Template.ProductTemplate, 1);
                    warehouse.Durability = CalcAverage(oldDurab, count, count + 1, equipment.Durability);
                }

                _messageBus.Publish(new EquipmentChangedMessage(this, warehouse));
            }

            // With a null employee the item only goes back to stock, and no manager is told of an
            // unequip.
            if (employee == null)
            {
                return;
            }
            foreach (var manager in _managers)
            {
                manager.UnEquip(employee, equipment, equipment.Template);
            }
        }

        public void RemoveEquipment(IEquipmentTemplate template, int amount = 1)
        {
            _productManager.RemoveProduct(template.ProductTemplate, amount);
        }

        public void CheckEquipmentDecayed(EmployeeDataProvider dataProvider, IEmployeeInventorySlot slot)
        {
            // The popup appears only when durability has reached zero and the current instance
            // reports IsOwn.
            if (slot.Equipment.Durability > 0f || !ServiceLocator.Instance.GetService<IInstanceManager>().Current.IsOwn)
            {
                return;
            }

            // "No" calls DeclineRepair and "yes" calls OnClickRepairEquipment; the notification
            // data carries the slot, employee and equipment, so both handlers work from it alone.
            var notificationConfig = new NotificationConfig(typeof(RepairEquipmentNotification),
                new NotificationButton[]
                {
                    new NotificationButton
                    (Loca.Get("alert_button_no"), DeclineRepair),
                    new NotificationButton
                    (Loca.Get("alert_button_yes"), OnClickRepairEquipment)
                },
                new RepairEquipmentNotificationData
                {
                    Content = Loca.Get("popup_repair_equipment_desc"),
                    Title = Loca.Get("popup_repair_equipment_title"),
                    Icon = slot.Equipment.Template.ProductTemplate.Skin,
                    Equipment = slot.Equipment,
                    Slot = slot,
                    Employee = dataProvider.Employee,
                    Prices = new List<IBasePrice> {new VOPrice(GetRepairPrice(slot.Equipment.Template), Currency.Premium)}
                });
            _messageBus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        public void DecreaseDurability(EmployeeDataProvider dataProvider, IEmployeeInventorySlot slot, float durabilityLoss)
        {
            // Clamped at zero: a loss of 0.5 on 0.3 leaves 0, and the check below then raises the
            // repair popup.
            slot.Equipment.Durability = Mathf.Max(0f, slot.Equipment.Durability - durabilityLoss);

            _messageBus.Publish(new EquipmentChangedMessage(this,  slot.Equipment));

            CheckEquipmentDecayed(dataProvider,slot);
        }

        public void DeclineRepair(INotification notification)
        {
            // Data of another type becomes null here, and the overload below then does nothing.
            var data = notification.GetData() as RepairEquipmentNotificationData;
            DeclineRepair(data);
        }

        void DeclineRepair(RepairEquipmentNotificationData data)
        {
            if (data == null)
            {
                return;
            }

            // Only equipment below 1 durability is taken out of its slot; declining on an item
            // with more durability leaves it equipped.
            if (data.Slot.Equipment.Durability < 1f)
            {
                var command = new RemoveFromSlotCommand(this, data.Slot, data.Employee);
                command.Execute();
            }
        }

        private uint GetRepairPrice(IEquipmentTemplate template)
        {
            // Product price times the "clothes_repair_discount" game constant, rounded up; a price
            // of 45 with a constant of 0.5 gives 22.5, charged as 23.
            return (uint) Mathf.CeilToInt(template.ProductTemplate.Price * ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("clothes_repair_discount"));
        }

        private void OnClickRepairEquipment(INotification notification)
        {
            var data = notification.GetData() as RepairEquipmentNotificationData;
            if (data == null)
            {
                return;
            }

            // The price is computed again from the template here, not read from the popup's Prices
            // list.
            var cmd = new RepairEquipmentCommand(new VOPrice(GetRepairPrice(data.Equipment.Template), Currency.Premium), data.Equipment,
                data.Employee, data.Slot);

            // Confirming passes the command to the payment manager; cancelling is handled the same
            // way as declining the first popup.
            cmd.ShowConfirmationPopup(Loca.Get("popup_repair_equipment_title"), Loca.Get("popup_repair_equipment_desc"),
                (_) =>
                {
                    ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(cmd);
                }, "berateradon", (_) =>
                {
                    DeclineRepair((RepairEquipmentNotificationData)data);
                });
        }

        public IEnumerable<IEquipmentTemplate> GetEquipmentForActivityTypes(IEnumerable<ActivityType> types)
        {
            var result = new List<IEquipmentTemplate>();
            // Null, empty or all-NONE input returns an empty list instead of matching templates.
            if (types == null || types.Count() == 0 || types.All(t => t == ActivityType.NONE))
            {
                return result;
            }
            var equipedTemplates = GetTemplates();
            foreach (var template in equipedTemplates)
            {
                // A template matches when any of its activity types is among the requested ones.
                if (template.ActivityTypes.Any(type => types.Contains(type)))
                {
                    result.Add(template);
                }
            }
            return result;
        }

        /// <summary>
        /// True when any of the employee's slots accepts any of the categories; an empty category
        /// list or no slots give false.
        /// </summary>
        private bool SlotTypeForCategoryExists(IEnumerable<IEmployeeInventorySlot> slots, List<ProductCategory> categories)
        {
            foreach (var slot in slots)
            {
                foreach (var category in categories)
                {
                    if (slot.Categories.Contains(category))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same any-match test as above, for a single slot.
        /// </summary>
        private bool SlotSupportsCategories(IEmployeeInventorySlot slot, List<ProductCategory> categories)
        {
            foreach (var category in categories)
            {
                if (slot.Categories.Contains(category))
                {
                    return true;
                }
            }

            return false;
        }

        public void AssignEquipmentToSlot(IEmployeeInventorySlot useSlot, IEquipment equipment, IEmployee employee)
        {
            // A locked slot or null equipment makes the call do nothing, with no popup.
            if (!useSlot.Locked && equipment != null)
            {
                var slotTypeForCategory = SlotTypeForCategoryExists(employee.Inventory.Slots, equipment.Template.ProductTemplate.Categories);
                var slotSupportsCategories = SlotSupportsCategories(useSlot, equipment.Template.ProductTemplate.Categories);

                // Refuses only when some slot of the employee takes this item's categories and the
                // chosen slot is not one of them; an item that no slot's categories cover may go
                // into any unlocked slot.
                if (slotTypeForCategory && !slotSupportsCategories)
                {
                    _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                        Loca.Get("inventory_wrong_slot_popup_content"),
                        Loca.Get("inventory_wrong_slot_popup_title")));
                    return;
                }

                // An item with an UnlockSlot effect needs a locked slot without categories to
                // exist, otherwise it is refused.
                if (equipment.Template.HasExtensionData<IEmployeeEffectsTemplate>())
                {
                    var hasUnlockEffect = equipment.Template.GetExtensionData<IEmployeeEffectsTemplate>().Effects.FirstOrDefault(effect => effect.Type == EmployeeEffectType.UnlockSlot);
                    if (hasUnlockEffect != null)
                    {
                        var lockedSlots = employee.Inventory.Slots.FirstOrDefault(slot => slot.Locked && slot.Categories.Count() == 0);
                        if (lockedSlots == null)
                        {
                            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                                                Loca.Get("inventory_add_cant_unlockslot_content"),
                                                Loca.Get("inventory_add_cant_unlockslot_title")));
                            return;
                        }
                    }
                }

                //Если Экипируемый предмет это одежда--إذا المعدات هي الملابس
                if (equipment.Template.HasExtensionData<IClothingTemplate>())
                {
                    // Among clothing slots other than the target, an equipped item with the same
                    // ClothingType blocks the assignment, so the item in the target slot itself
                    // may be replaced.
                    foreach (var curSlot in employee.Inventory.Slots.Where(each => each.Categories.Contains(ProductCategory.Clothing)))
                    {
                        if (curSlot.Equipment == null || curSlot.Id == useSlot.Id)
                        {
                            continue;
                        }

                        if (equipment.Template.GetExtensionData<IClothingTemplate>().ClothingType == curSlot.Equipment.Template.GetExtensionData<IClothingTemplate>().ClothingType)
                        {
                            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                                Loca.Get("inventory_add_duplicat_clothing_content", "clothingtype",Loca.Get("clothing_type_" + equipment.Template.GetExtensionData<IClothingTemplate>().ClothingType.ToString())),
                                Loca.Get("inventory_add_duplicat_title"),
                                "hint"));
                            return;
                        }
                    }
                }
                else
                {
                    //إذا المعدات ليست من نوع الملابس
                    foreach (var curSlot in employee.Inventory.Slots.Where(each => each.Categories.Count() == 0))
                    {
                        // Only slots without categories are compared, and the target slot is
                        // skipped; an equipped item whose activity types the new item's types
                        // contain, by the Contains overload used, blocks the assignment.
                        if (curSlot.Id == useSlot.Id)
                        {
                            continue;
                        }

                        if (curSlot.Equipment != null && equipment.Template.ActivityTypes.Contains(curSlot.Equipment.Template.ActivityTypes))
                        {
                            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                                Loca.Get("inventory_add_duplicat_content"),
                                Loca.Get("inventory_add_duplicat_title"),
                                "hint"));
                            return;
                        }
                    }
                }

                // A slot holding equipment with durability left is swapped through the warehouse,
                // and this path has no working check and plays no sound; an empty slot, or one
                // with worn-out equipment, goes through Equip.
                if (useSlot.Equipment != null && useSlot.Equipment.Durability > 0f)
                {
                    var cmd = new ExchangeEquipmentWithWarehouse(this, equipment, useSlot, employee);
                    cmd.Execute();

                    foreach (var specManager in _managers)
                    {
                        specManager.Equip(employee, equipment, equipment.Template);
                    }
                }
                else
                {
                    Equip(useSlot, equipment, employee);
                }
            }
        }

        private void Equip(IEmployeeInventorySlot slot, IEquipment equipment, IEmployee employee)
        {
            // A working employee cannot be equipped; a popup is shown and nothing changes.
            if (employee.IsWorking)
            {
                _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                    Loca.Get("inventory_add_working_popup_content"),
                    Loca.Get("inventory_add_working_popup_title")));
                return;
            }


            // The command fills the slot before the managers hear of the equip, and the sound
            // plays last.
            var command = new EquipToSlotCommand(this, equipment, slot, employee);
            command.Execute();

            foreach (var specManager in _managers)
            {
                specManager.Equip(employee, equipment, equipment.Template);
            }

            _soundManager.PlaySound("accept_order");
        }


        #region --> IProductTemplateExtender

        /// <summary>
        /// Called for each parsed product template; only templates that some manager accepts become
        /// equipment templates, and others get null. activity_types may be a JSON array or a single
        /// value, each converted through ActivityType's string conversion.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if (IsEquipment(template))
            {
                var templateActivityTypes = new List<ActivityType>();
                if (data["activity_types"] != null)
                {
                    if (data["activity_types"] is JArray)
                    {
                        foreach (var type in data["activity_types"])
                        {
                            templateActivityTypes.Add((ActivityType)type.ToString());
                        }
                    }
                    else
                    {
                        templateActivityTypes.Add((ActivityType)data["activity_types"].ToString());
                    }
                }


                IEquipmentTemplate equip = new VOEquipmentTemplate
                {
                    Id = template.Id,
                    ActivityTypes = templateActivityTypes,
                    Durability = (float)data["durability"],
                };

                foreach (var manager in _managers)
                {
                    var extension = manager.GetExtensionData(template, data);
                    if (extension != null)
                    {
                        equip.AddExtensionData(extension);
                    }
                }

                // Each call appends, so parsing the same id twice leaves two entries, and
                // GetTemplate returns the earlier one.
                _templates.Add(equip);
                return equip;
            }
            return null;
        }


        /// <summary>
        /// Called for each parsed user product; an equipment product gets a warehouse entry with
        /// its stored durability, and that entry is returned as the product's extension.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {

            if (IsEquipment(product.ProductTemplate))
            {
                var equip = AddWarehouseEquipment(product, (float)data["durability"]);
                return equip;
            }
            return null;
        }

        #endregion

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
            // Decreases leave the stored average as it is; only additions mix in new units.
            if (newCount < oldCount)
            {
                return;
            }

            if (IsEquipment(product.ProductTemplate))
            {
                IEquipment equipment = GetWarehouseEquipment(product.ProductId);
                // Without a warehouse entry this must be the first unit; a prior count above zero
                // means the entries are out of step, and the method throws.
                if (equipment == null)
                {
                    if (oldCount > 0)
                    {
                        throw new InvalidOperationException("Tried to update spoilage of product with 'food' category, but did not found VOFood entry: " + product.ProductId);
                    }
                    // The new entry starts at 0, which has no effect because oldCount is 0 in the
                    // average: going from 0 to 2 units with template durability 100 gives (0*0 +
                    // 100*2)/2 = 100.
                    equipment = AddWarehouseEquipment(product, 0f);
                    product.AddExtensionData(equipment);
                }
                else
                {
                    // When an entry exists, the durability updated is the one attached to the
                    // product as extension data.
                    equipment = product.GetExtensionData<IEquipment>();
                }

                var template = GetTemplate(equipment.EquipmentId);
                // Added units are counted at the template's full durability.
                equipment.Durability = CalcAverage(equipment.Durability, oldCount, newCount, template.Durability);
            }
        }

        /// <summary>
        /// Weighted mean of the old units and (newCount - oldCount) units at addedDurability: 2
        /// units at 40 plus 1 at 100 give (80 + 100)/3 = 60. A newCount of zero or less returns 0
        /// rather than dividing, and equal counts return the old value.
        /// </summary>
        private float CalcAverage(float oldDurability, int oldCount, int newCount, float addedDurability)
        {
            if (newCount <= 0)
            {
                return 0f;
            }

            return (oldDurability * oldCount + addedDurability * (newCount - oldCount)) / newCount;
        }

        private bool IsEquipment(IProductTemplate template)
        {
            // With no manager registered nothing counts as equipment, so managers must be
            // registered before products are parsed.
            return _managers.Any(manager => manager.ValidateCategories(template.Categories));
        }

        /// <summary>
        /// Attaches the template to the warehouse entry whose id equals the template id, if such an
        /// entry exists.
        /// </summary>
        private void SetTemplateForEquipment(IEquipmentTemplate tpl)
        {
            var eq = GetWarehouseEquipment(tpl.Id);
            if (eq != null)
            {
                eq.Template = tpl;
            }
        }

        private IEquipment GetWarehouseEquipment(MongoId templateId)
        {
            // Linear search over the warehouse entries; returns null when the product has none.
            return _warehouseEquipments.FirstOrDefault(e => e.EquipmentId == templateId);
        }

        /// <summary>
        /// Template is left as it was when no template matches the equipment's id.
        /// </summary>
        private void SetTemplateForEquipment(IEquipment equipment)
        {
            IEquipmentTemplate template = GetTemplate(equipment.EquipmentId);
            if (template != null)
            {
                equipment.Template = template;
            }
        }
    }
}
