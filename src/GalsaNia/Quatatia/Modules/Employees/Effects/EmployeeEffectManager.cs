/*
 * Turns the "employee_effects" array in a product template's JSON into effect templates, then
 * applies those effects to an employee while clothing that carries them is worn. The token-based
 * GetExtensionData parses the template; Equip and UnEquip later read that parsed extension back,
 * resolve the employee's entity through the service locator, and switch each effect on or off on
 * its EmployeeEffectModule. Only the Clothing category is accepted, and no per-equipment extension
 * data is produced.
 */
namespace GalsaNia.Quatatia.Modules.Employees.Effects
{
    using GalsaNia.Core.Game.Entities.Modules;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Employees;
    using GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions;
    using GalsaNia.Quatatia.Modules.Items.Equipment;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.ValueObjects.ExtensionData;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Util;
    /// <summary>
    /// Adds a product-count notification to the specific-equipment manager contract.
    /// </summary>
    public interface IEmployeeEffectManager : ISpecificEquipmentManager
    {
        void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount);
    }

    public class EmployeeEffectManager : SpecificEquipmentManager, IEmployeeEffectManager
    {
        public EmployeeEffectManager(IMessageBus bus, IProductManager productManager, IEquipmentManager equipmentManager)
            : base(bus, productManager, equipmentManager)
        { }

        protected override void InitializeSelf()
        {
            // There is nothing to set up beyond marking itself ready, and DeInitializeSelf
            // likewise has nothing to release.
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {

        }

        public override int PriorityNum
        {
            get { return 6; }
        }

        public override IEquipmentTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            // Returning null when the key is absent leaves templates without effects free of this
            // extension, so Equip and UnEquip skip them through HasExtensionData.
            if (data["employee_effects"] != null)
            {
                var effects = new List<IEmployeeEffect>();
                var dataEffects = data["employee_effects"];
                foreach (var dataEffect in dataEffects)
                {
                    // Each array element must carry "type"; if it is missing, the indexer returns
                    // null and ToString throws.
                    var effectType = dataEffect["type"].ToString();
                    var effectValue = dataEffect["value"].ToString();
                    var effect = new VOEmployeEffect();
                    effect.Type = EnumConverter<EmployeeEffectType>.Convert(effectType, true);
                    // The value is read from the token with the invariant culture, so the decimal
                    // separator does not depend on the machine culture.
                    effect.Value = (float)dataEffect["value"];

                    effects.Add(effect);
                }

                return new VOEmployeEffectsTemplate() { Effects = effects };
            }
            return null;
        }

        public override IEquipmentExtension GetExtensionData(VOEquipment equipment, IEquipmentTemplate template)
        {
            // Effects live on the template only, so equipment instances get no extension of their
            // own.
            return null;
        }

        public override bool ValidateCategories(IEnumerable<ProductCategory> categories)
        {
            // A null category set is rejected rather than throwing, and any set containing
            // Clothing passes, whatever else it holds.
            return categories != null && categories.Contains(ProductCategory.Clothing);
        }

        /// <summary>
        /// Count changes are accepted and ignored by this manager.
        /// </summary>
        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }

        public override void Equip(IEmployee employee, IEquipment equipment, IEquipmentTemplate template)
        {
            if (template.HasExtensionData<IEmployeeEffectsTemplate>())
            {
                // The employee entity is looked up on every call rather than kept, so the manager
                // holds no per-employee state.
                var employeeEntity = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployeeEntity(employee);
                foreach (var effect in template.GetExtensionData<IEmployeeEffectsTemplate>().Effects)
                {
                    // Effects are activated in template order, and UnEquip deactivates the same
                    // template's list, so both calls must see the same parsed template for
                    // activation and deactivation to balance.
                    employeeEntity.GetModule<EmployeeEffectModule>().ActivateEffect(effect);
                }
            }
        }

        public override void UnEquip(IEmployee employee, IEquipment equipment, IEquipmentTemplate template)
        {
            if (template.HasExtensionData<IEmployeeEffectsTemplate>())
            {
                var employeeEntity = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployeeEntity(employee);
                foreach (var effect in template.GetExtensionData<IEmployeeEffectsTemplate>().Effects)
                {
                    employeeEntity.GetModule<EmployeeEffectModule>().DeactivateEffect(effect);
                }
            }
        }
    }
}
