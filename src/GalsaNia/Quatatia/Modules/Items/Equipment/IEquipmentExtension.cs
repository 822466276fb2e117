/*
 * Extension data with a settable link back to its IEquipment.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public interface IEquipmentExtension : IExtensionData
    {
        IEquipment Equipment { get; set; }
    }
}
