/*
 * Describes an equipment template: its id, the activity types it serves, its full durability and
 * its product template. Each extension attached to it gets its EquipmentTemplate link set to this
 * template.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class VOEquipmentTemplate : AbstractExtensionDataProvider<IEquipmentTemplateExtension>, IEquipmentTemplate
    {
        #region IEquipmentTemplate implementation

        public MongoId Id { get; set; }

        public List<GalsaNia.Quatatia.Modules.Items.Equipment.Tools.ActivityType> ActivityTypes { get; set; }
        /// <summary>
        /// The full durability that a repair restores an item to.
        /// </summary>
        public float Durability { get; set; }

        public IProductTemplate ProductTemplate { get; set; }

        #endregion

        public override void AddExtensionData (IEquipmentTemplateExtension data)
        {
            // Null is ignored, which lets a manager return null for templates outside its
            // category.
            if (data == null)
                return;
            data.EquipmentTemplate = this;
            base.AddExtensionData (data);
        }
    }
}
