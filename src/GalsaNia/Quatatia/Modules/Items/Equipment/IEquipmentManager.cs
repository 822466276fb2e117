using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    /**
     * If target is selected in InventoryUI, everything through
     * If target is evolution, only AssignEquipmentToSlot() is important. 
     */

    /// <summary>
    /// Manager to merge <see cref="IEquipment"/> with userdata and access instances properly.
    /// </summary>
    public interface IEquipmentManager
    {
        /// <summary>
        /// Template for the given product id.
        /// </summary>
        IEquipmentTemplate GetTemplate( string id );

        /// <summary>
        /// Gets all tools that are available for a collection of activity types.
        /// </summary>
        /// <param name="types">The collection of activity types to select the tools for.</param>
        /// <returns>Returns all tools to be considered.</returns>
        IEnumerable<IEquipmentTemplate> GetEquipmentForActivityTypes(IEnumerable<ActivityType> types);

        /// <summary>
        /// Registers a new specific equipment manager.
        /// Employees may equip <see cref="IEquipment"/> and apply changes
        /// such as improved working speed or even other effects.
        /// </summary>
        /// <param name="manager">A new manager to be registered.</param>
        void RegisterManager(ISpecificEquipmentManager manager);

        /// <summary>
        /// Creates a new <see cref="IEquipment"/> from a warehouse <see cref="IEquipment"/>.
        /// The given warehouse instance's durability is decreased to 0.
        /// The new instance has the same durabiliy as the template.
        /// </summary>
        /// <param name="warehouseEquipment">The warehouse instance.</param>
        /// <returns>Returns a new working copy ready to be assigned to an employee.</returns>
        IEquipment CreateEquipmentFromWarehouse(IEquipment warehouseEquipment);

        /// <summary>
        /// Removes equipment from warehouse
        /// </summary>
        void RemoveEquipment(IEquipmentTemplate template, int amount = 1);

        /// <summary>
        /// Assigns working equipment to an employee's <see cref="IEmployeeInventorySlot"/>.
        /// Data in the given equipment is adjusted to fit the template's durability.
        /// User Inventory and ExtensionData do NOT have to be updated. Only the Unit-DP is referenced.
        /// </summary>
        /// <param name="useSlot">The slot to be used.</param>
        /// <param name="equipment">The equipment to assign.</param>
        /// <param name="employee">The employee.</param>
        void AssignEquipmentToSlot(IEmployeeInventorySlot useSlot, IEquipment equipment, IEmployee employee);

        /// <summary>
        /// Decreases durability of an equipped <see cref="IEquipment"/>.
        /// If the equipment is in decay, like 0 durability, it will be removed
        /// from the provided <see cref="IEmployeeInventorySlot"/>.
        /// User Data is updated.
        /// </summary>
        /// <param name="employee">The employee with the equipment.</param>
        /// <param name="equipment">The equipment to reduce.</param>
        /// <param name="durabilityLoss">The amount of durability to remove.</param>
        void DecreaseDurability(EmployeeDataProvider employee, IEmployeeInventorySlot equipment, float durabilityLoss);

        /// <summary>
        /// Checks if the equipment has lost all of its durability.
        /// If so, it will be removed and moved to the warehouse.
        /// Equipment is carefully checked to only be endanger by this when affected by DecreaseDurability.
        /// </summary>
        /// <param name="dataProvider">The dataProvider of the employee the slot belongs to.</param>
        /// <param name="slot">The slot holding the question on its durability.</param>
        void CheckEquipmentDecayed( EmployeeDataProvider dataProvider, IEmployeeInventorySlot slot );

        /// <summary>
        /// Trigggered when the repair notification buy button is pressed.
        /// </summary>
        /// <param name="notification">Notification which provides enough data to revert the DecreaseDurability call that caused it to be shown.</param>
        void DeclineRepair(INotification notification);

        /// <summary>
        /// Checks if the equipment can be moved to the warehouse.
        /// </summary>
        /// <param name="employee">The employee to unequip from.</param>
        /// <param name="equipment">The equipment to move.</param>
        /// <returns>true if it can be moved, false otherwise.</returns>
        bool CanMoveToWarehouse(IEmployee employee, IEquipment equipment);

        /// <summary>
        /// Moves the provided equipment from the employee to the warehouse.
        /// </summary>
        /// <param name="employee">The employee to unequip from.</param>
        /// <param name="equipment">The equipment to move.</param>
        void MoveToWarehouse(IEmployee employee, IEquipment equipment);

        /// <summary>
        /// Shows the no space left message to the player.
        /// </summary>
        void ShowNoSpaceLeftMessage();
    }
}
