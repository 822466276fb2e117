/*
 * Shows a popup listing the equipment templates that serve the activity types in the data. The
 * list provider is created on the first call and reused on later calls. Each call asks the
 * equipment manager for matching templates and picks a single or plural description by how many
 * there are. It then pushes the templates into the list, and UpdateEquipment binds each template
 * to its row view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;

using GalsaNia.Core.Service;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class MissingToolNotification : AbstractNotification<MissingToolNotificationData>
    {
        public Text Title;
        public Text TxtInfoDescription;
        public ListConfig EquipmentListConfig;

        ListProvider<IEquipmentTemplate, MissingEquipmentViewModel> _equipmentListContentProvider;

        protected override void ProcessData(MissingToolNotificationData data)
        {
            // cache cause of loading performance (not much objects -> but on every app start!)
            if (_equipmentListContentProvider == null)
            {
                // EquipmentListConfig is only read here on the first call, so changing it
                // afterwards has no effect on the existing provider.
                _equipmentListContentProvider = new ListProvider<IEquipmentTemplate, MissingEquipmentViewModel>(EquipmentListConfig)
                {
                    UpdateDelegate = UpdateEquipment
                };
            }

            IEquipmentManager mgr = ServiceLocator.Instance.GetService<IEquipmentManager>();
            // The query result is materialised once, so the count and the list update see the same
            // set of templates.
            List<IEquipmentTemplate> equipment = mgr.GetEquipmentForActivityTypes(data.ActivityTypes).ToList();

            // Zero or one template picks the single text, so an empty result still reads as
            // singular; two or more pick the plural text.
            TxtInfoDescription.text = Loca.Get(equipment.Count() <= 1 ? "missing_tool_popup_description_single" : "missing_tool_popup_description_multiple");
            _equipmentListContentProvider.UpdateData(equipment);
            Title.text = Loca.Get("missing_tool_popup_title");
        }

        /// <summary>
        /// Called by the list provider for each row, with the template for that row.
        /// </summary>
        protected virtual void UpdateEquipment(MissingEquipmentViewModel vm, IEquipmentTemplate data)
        {
            vm.Equipment = data;
        }
    }
    public class MissingToolNotificationData : INotificationData 
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }

        /// <summary>
        /// The activity types to look up equipment for; they are passed unchanged to
        /// GetEquipmentForActivityTypes.
        /// </summary>
        public IEnumerable<ActivityType> ActivityTypes { get; set; }

    }
}
