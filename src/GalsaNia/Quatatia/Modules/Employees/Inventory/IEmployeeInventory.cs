
namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
    /// <summary>
    /// Each employee has his own inventory which contains all
    /// items the employee has equipped.
    /// </summary>
    public interface IEmployeeInventory
    {
        /// <summary>
        /// The villager who owns this inventory.
        /// </summary>
        IEmployee Employee { get; }
        /// <summary>
        /// Fixed slots; an empty slot holds null Equipment rather than being removed.
        /// </summary>
        System.Collections.Generic.IEnumerable<IEmployeeInventorySlot> Slots { get; }
    }
}
