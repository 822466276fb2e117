/*
 * Represents one owned equipment item: its id (serialised as "equipment_id"), its current
 * durability and its template. Any extension data added to it gets its Equipment link pointed back
 * at this instance.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class VOEquipment : AbstractExtensionDataProvider<IEquipmentExtension>, IEquipment
    {
        [JsonProperty(PropertyName = "equipment_id")]
        public MongoId EquipmentId { get; set; }
        /// <summary>
        /// Lowered by use elsewhere; RepairEquipmentCommand resets it to Template.Durability.
        /// </summary>
        public float Durability { get; set; }
        public IEquipmentTemplate Template { get; set; }
        public bool AverageCalculated { get; set; }
        #region IUserProductExtension implementation
        public IUserProduct UserProduct { get; set; }
        public override void AddExtensionData (IEquipmentExtension data)
        {
            // Null extensions are skipped silently, so managers may return null for items without
            // extra data.
            if (data == null)
                return;
            data.Equipment = this;
            base.AddExtensionData (data);
        }

        #endregion
    }
}
