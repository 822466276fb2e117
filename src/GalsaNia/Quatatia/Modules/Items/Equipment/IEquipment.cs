using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    /// <summary>
    /// An equipment is a used instance of a tool or clothing.
    /// Equipment can be assigned to an employee's inventory.
    /// </summary>
    public interface IEquipment : IUserProductExtension, IExtensionData
    {
        /// <summary>
        /// Gets or sets the current durability value.
        /// </summary>
        float Durability { get; set; }
        /// <summary>
        /// Marks whether durability averaging has been done, so it is not done twice.
        /// </summary>
        bool AverageCalculated { get; set; }

        /// <summary>
        /// Id of this instance, different from Template.Id.
        /// </summary>
        MongoId EquipmentId { get; }

        IEquipmentTemplate Template { get; set; }
    }
}
