using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
    /// <summary>
    /// An employee has multiple slots for items, like tools and clothing.
    /// </summary>
    public interface IEmployeeInventorySlot
    {
        /// <summary>
        /// Null when nothing is equipped in this slot.
        /// </summary>
        IEquipment Equipment { get; set; }
        MongoId Id { get; }
        /// <summary>
        /// A locked slot cannot take equipment until it is unlocked.
        /// </summary>
        bool Locked { get; set; }
        /// <summary>
        /// Product categories this slot accepts, for example tools or clothing.
        /// </summary>
        IEnumerable<ProductCategory> Categories { get; set; }
        DyeColor DyeColor { get; set; }
    }
}
