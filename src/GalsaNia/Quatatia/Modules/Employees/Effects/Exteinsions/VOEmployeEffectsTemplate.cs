/*
 * Holds the employee effects of an equipment template, along with the equipment template itself as
 * a settable property.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions
{
    public class VOEmployeEffectsTemplate : IEmployeeEffectsTemplate
    {
        public IEnumerable<IEmployeeEffect> Effects
        {
            get;
            set;
        }

        public IEquipmentTemplate EquipmentTemplate
        {
            get;
            set;
        }
    }
}
