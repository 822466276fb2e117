/*
 * Per-kind equipment handler, registered through IEquipmentManager.RegisterManager. It builds
 * template extensions from a product template and a raw JSON token, and builds equipment
 * extensions from a VOEquipment and its template. It also equips and unequips an employee and
 * checks whether a set of product categories is valid for it.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    /// <summary>
    /// Interacts with <see cref="IEquipmentTemplate"/> and
    /// prepares <see cref="IEquipmentTemplateExtension"/> based on
    /// the actual data (<see cref="IProductTemplate"/>);
    /// </summary>
    public interface ISpecificEquipmentManager
    {
        IEquipmentTemplateExtension GetExtensionData( IProductTemplate template, JToken data );

        IEquipmentExtension GetExtensionData( VOEquipment equipment, IEquipmentTemplate template );

        void Equip( IEmployee employee, IEquipment equipment, IEquipmentTemplate template );

        void UnEquip( IEmployee employee, IEquipment equipment, IEquipmentTemplate template );

        bool ValidateCategories( IEnumerable<ProductCategory> categories );
    }
}
