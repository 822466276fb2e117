using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    /// <summary>
    /// An equipment template defines the available or default values for equipment.
    /// It defines a tool or a clothing.
    /// </summary>
    public interface IEquipmentTemplate : IProductTemplateExtension, IExtensionDataProvider, IExtensionData
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        MongoId Id { get; }

        /// <summary>
        /// Gets the list of <see cref="ActivityType"/> this equipment can be used for.
        /// </summary>
        List<ActivityType> ActivityTypes { get; }

        /// <summary>
        /// Gets the default durability value.
        /// </summary>
        float Durability { get; }

        /// <summary>
        /// Adds tool, clothing or weapon data to this template.
        /// </summary>
        void AddExtensionData(IEquipmentTemplateExtension data);
    }
}
