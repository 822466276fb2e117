/*
 * Holds an effect's type, which selects its handler, and its magnitude.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Effects
{
    public class VOEmployeEffect : IEmployeeEffect
    {
        public EmployeeEffectType Type
        {
            get;
            set;
        }

        public float Value
        {
            get;
            set;
        }
    }
}
