/*
 * Holds a weapon's extension data on an equipment template: a range value and a link back to the
 * owning template.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Weapons {
    internal class VOWeaponTemplate : IWeaponTemplate {

        #region IEquipmentTemplateExtension implementation
        public IEquipmentTemplate EquipmentTemplate { get; set; }


        #endregion
        #region IWeaponTemplate implementation

        public double Range { get; set; }


        #endregion
    }

}
