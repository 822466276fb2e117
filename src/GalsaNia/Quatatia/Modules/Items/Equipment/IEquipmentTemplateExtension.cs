/*
 * Extension data linked back through a settable property to the equipment template it extends.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public interface IEquipmentTemplateExtension : IExtensionData
    {
        IEquipmentTemplate EquipmentTemplate { get; set; }
    }
}
