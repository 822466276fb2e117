/*
 * Declares an equipment template extension that holds the employee effects as a collection that
 * can be both read and replaced.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions
{
    internal interface IEmployeeEffectsTemplate : IEquipmentTemplateExtension, IExtensionData
    {
        IEnumerable<IEmployeeEffect> Effects { get; set; }
    }
}
