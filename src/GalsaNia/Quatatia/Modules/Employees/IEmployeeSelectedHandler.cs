using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// An interface for entites that are notified when an employee is being selected.
    /// </summary>
    public interface IEmployeeSelectedHandler
    {
        /// <summary>
        /// Called in pairs with EmployeeDeselected when the selected villager changes.
        /// </summary>
        void EmployeeSelected(EmployeeDataProvider employee);
        void EmployeeDeselected(EmployeeDataProvider employee);
    }
}
