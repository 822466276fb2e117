/*
 * Holds a tool's extension data on an equipment template: the work bonus read from JSON by
 * ToolsManager, plus a link back to the owning template.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools
{
    public class VOToolTemplate : IToolTemplate
    {
        #region IToolTemplate implementation

        public float WorkBonus { get; set; }

        #endregion
        #region IEquipmentTemplateExtension implementation

        /// <summary>
        /// Set by VOEquipmentTemplate.AddExtensionData when this object is attached.
        /// </summary>
        public IEquipmentTemplate EquipmentTemplate { get; set; }
        #endregion
    }
}
