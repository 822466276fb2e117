/*
 * Extends product templates with dye data, assigns a dye template to an employee's inventory slot,
 * updates that slot's color, and maps each DyeColor to a Unity Color.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Dye
{
    public interface IDyeManager : IProductTemplateExtender
    {
        void AssignDyeToSlot(IEmployeeInventorySlot slot, IDyeTemplate dye, IEmployee employee);
        void UpdateEmployeeSlotColor( IEmployee employee, IEmployeeInventorySlot slot );
        Color GetColor(DyeColor dyeColor);
    }
}
