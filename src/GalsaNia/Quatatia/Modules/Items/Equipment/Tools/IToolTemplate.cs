/*
 * Tool equipment template extension carrying a work bonus value.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools
{
    public interface IToolTemplate : IEquipmentTemplateExtension
    {
        float WorkBonus { get; }
    }
}
