/*
 * Declares the three calls by which an employee effect's change is applied: when it is first
 * loaded, when it is turned on, and when it is turned off.
 */
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler
{
    public interface IEffectHandler
    {
        void InitializeEffect(IEmployee employee, IEmployeeEffect effect);
        void ActivateEffect(IEmployee employee, IEmployeeEffect effect);
        void DeactivateEffect(IEmployee employee, IEmployeeEffect effect);
    }
}
