/*
 * Serves as the base for equipment managers that each handle one product category. The constructor
 * stores the product and equipment managers and registers the instance with the equipment manager.
 * Subclasses turn raw product JSON into template extension data, build per-item extension data,
 * and decide from product categories whether a product belongs to them. Equip and UnEquip are
 * optional hooks that do nothing by default.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Equipment;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public abstract class SpecificEquipmentManager : InitializableService, ISpecificEquipmentManager
    {
        protected IProductManager _productManager;
        protected IEquipmentManager _equipmentManager;

        public SpecificEquipmentManager (IMessageBus bus, IProductManager productManager, IEquipmentManager equipmentManager) : base (bus)
        {
            _productManager = productManager;
            _equipmentManager = equipmentManager;

            // Registration happens in the base constructor, which runs before the subclass
            // constructor body, so subclass fields are still unset at this point.
            _equipmentManager.RegisterManager (this);
        }

        #region implemented abstracts from InitializableService
        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                // Only the product manager is declared as an initialisation dependency; the
                // equipment manager is not listed.
                return new IProductManager[] { _productManager };
            }
        }
        #endregion

        /// <summary>
        /// Builds template-level extension data from a product template and its JSON.
        /// </summary>
        public abstract IEquipmentTemplateExtension GetExtensionData (IProductTemplate template, JToken data);

        /// <summary>
        /// Builds per-instance extension data for one owned equipment item.
        /// </summary>
        public abstract IEquipmentExtension GetExtensionData (VOEquipment equipment, IEquipmentTemplate template);

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Equip (IEmployee employee, IEquipment equipment, IEquipmentTemplate template) {}

        public virtual void UnEquip (IEmployee employee, IEquipment equipment, IEquipmentTemplate template) {}

        public abstract bool ValidateCategories (IEnumerable<ProductCategory> categories);
    }

}
