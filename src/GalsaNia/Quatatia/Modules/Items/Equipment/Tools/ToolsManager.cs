/*
 * Manages equipment in the Tool category. When product data is loaded, it reads a tool's
 * "work_bonus" into a VOToolTemplate and returns null for every other product. It accepts only
 * category lists that include Tool. It also listens for statistic changes and shows a popup for a
 * newly produced tool. That happens when a stat ending in "_produced" changes from zero outside
 * the tutorial, and the matching equipment template carries tool extension data. Its own
 * initialisation does no work beyond marking itself done.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tools {
    public class ToolsManager : SpecificEquipmentManager, IToolsManager {

        ITutorialManager _tutorials;

        public ToolsManager (IMessageBus bus, IProductManager productManager, IEquipmentManager equipmentManager, ITutorialManager tutorials) : base(bus, productManager, equipmentManager)
        {
            // The subscription is made in the constructor, so messages can arrive before
            // InitializeSelf has run.
            bus.Subscribe<StatisticChangedMessage> (OnStatisticChanged);
            _tutorials = tutorials;
        }

        public override int PriorityNum
        {
            get
            {
                return 6;
            }
        }

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Normal;
            }
        }

        protected override void DeInitializeSelf ()
        {
            
        }

        protected override void InitializeSelf ()
        {
            // No setup is needed; setting this flag completes initialisation.
            IsInitializedSelf = true;
        }

        public override IEquipmentTemplateExtension GetExtensionData (IProductTemplate template, JToken data) {
            // Non-tool products return null, which VOEquipmentTemplate.AddExtensionData ignores.
            if ( template.Categories.Contains( ProductCategory.Tool ) )
            {
                VOToolTemplate vo = new VOToolTemplate ()
                    {
                        WorkBonus = (float)data[ "work_bonus" ]
                    };
                return vo;
            }
            return null;
        }

        public override IEquipmentExtension GetExtensionData (VOEquipment equipment, IEquipmentTemplate template)
        {

            // Tools keep no per-item extension data; the null result is ignored by
            // VOEquipment.AddExtensionData.
            return null;
        }

        public override bool ValidateCategories (IEnumerable<ProductCategory> categories)
        {
            // A null category list counts as not a tool.
            return categories != null && categories.Contains( ProductCategory.Tool );
        }

        private void OnStatisticChanged( StatisticChangedMessage message ) 
        {
            //check for collection of new tool for the first time
            if(message.OldValue == 0 && !_tutorials.InTutorial && message.Stat.Contains("_produced"))
            {
                // For example, the stat "hammer_produced" becomes the product id "hammer".
                string productId = message.Stat.Replace("_produced", string.Empty);

                IEquipmentTemplate template = _equipmentManager.GetTemplate( productId );
                // Stops when there is no template, or when the template is equipment without tool
                // data.
                if( template != null && template.HasExtensionData<VOToolTemplate>() )
                {
                    _bus.Publish<ShowPopupMessage>( new ShowTextMessage( this, template.ProductTemplate.DescriptionTranslation, Loca.Get("new_tool_popup_title"), template.ProductTemplate.Skin ) );
                }
            }
            
        }
    }
}
