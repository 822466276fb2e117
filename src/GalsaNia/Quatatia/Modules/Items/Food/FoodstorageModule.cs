/*
 * Entity module that, when its building is clicked in the player's own park, shows an information
 * popup for the building's construction plan. Title, text and icon all come from the plan id. In
 * other parks, or on entities without building data, the click is reported as not handled.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Items.Food
{
    class FoodstorageModule : IGameEntityModule, IEntityClickedModule
    {
        #region IGameEntityModule implementation

        public GameEntity Owner
        {
            get;
            set;
        }

        #endregion

        public FoodstorageModule()
            : base()
        {
        }

        #region IEntityClickedModule Members

        public bool EntityClicked(bool ownPark)
        {

            if (ownPark && this.Owner.HasModule<BuildingDataProvider>())
            {
                // For a plan id P, the localization keys are "construction_plan_P_name" and
                // "construction_plan_P_info_text", and the icon path is "constructions/P".
                string sID = Owner.GetModule<BuildingDataProvider>().Template.construction_plan_id;

                // A single OK button with no callback closes the popup.
                var config = new NotificationConfig(
                                typeof(StandardNotification),
                                new[] {
                                    new NotificationButton(Loca.Get("alert_button_ok"), null)
                                },
                                new StandardNotificationData
                                {
                                    Title = Loca.Get("construction_plan_" + sID + "_name"),
                                    Content =  Loca.Get("construction_plan_" + sID + "_info_text"),
                                    Icon = "constructions/" +sID 
                                });

                ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new ShowPopupMessage(this, config));
                // Returning true reports the click as handled by this module.
                return true;
            }

            return false;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This module supplies no context menu type.
        /// </summary>
        public Type ContextMenu
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
