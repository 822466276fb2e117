/*
 * Describes an equipment template extension that lists the employee effects that equipment grants.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions
{
    public interface IEmployeeEffectsTemplate : IEquipmentTemplateExtension
    {
        IEnumerable<IEmployeeEffect> Effects { get; set; }
    }
}
