/*
 * Tooltip trigger that hides on mouse exit and builds a product tooltip for the linked
 * MissingEquipmentViewModel's current template, or no tooltip when no view model is linked.
 */
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace Quatatia.Modules.Items.Equipment
{
    using global::GalsaNia.Quatatia.Modules.Items.Equipment;

    public class MissingEquipmentToolTipTrigger : BaseToolTipTrigger
    {
        public MissingEquipmentViewModel MissingEquipment;

        public MissingEquipmentToolTipTrigger()
        {
            this.HideOnMouseExit = true;
        }

        protected override IToolTipConfig CreateToolTipConfig()
        {
            return this.MissingEquipment != null ? new ProductToolTipConfig(MissingEquipment.Equipment.ProductTemplate, this) : null;
        }
    }
}
