/*
 * Entity module tying a building to warehouse space in the product manager. UpdateStorageSpace
 * adds Storage.Space and RemoveStorage subtracts it, and each reads Storage.Space at call time, so
 * the two only cancel out if the space is unchanged in between. A click in the player's own park
 * shows a popup described by the building's construction plan. The click then counts as handled,
 * and no context menu follows. VOStorage is a plain holder of a space value.
 */
namespace GalsaNia.Quatatia.Modules.Storage
{
    using System;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Core.Service;

    public class StorageModule : IGameEntityModule, IEntityClickedModule
    {
        private IProductManager _manager;

        public StorageModule(IProductManager manager, IStorage storage)
        {
            _manager = manager;
            this.Storage = storage;
        }

        public GameEntity Owner { get; set; }

        public IStorage Storage { get; set; }

        public void UpdateStorageSpace()
        {
            _manager.IncreaseWarehouseSpace(this.Storage.Space);
        }

        public void RemoveStorage()
        {
            _manager.DecreaseWarehouseSpace(this.Storage.Space);
        }

        public bool EntityClicked(bool ownPark)
        {
            // Clicks in another park are not handled, so no popup is shown.
            if (ownPark == false)
                return false;

            // The owner must carry a BuildingDataProvider module, since GetModule is used here
            // without a check.
            var planID = Owner.GetModule<BuildingDataProvider>().Template.construction_plan_id;
            // Texts and icon all derive from the plan id. For plan id 12 the keys are
            // "construction_plan_12_name" and "construction_plan_12_info_text", and the icon is
            // "constructions/12".
            var conf = new NotificationConfig(
                           typeof(StandardNotification),
                           new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok"), null) },
                           new StandardNotificationData()
                           {
                               Title = Loca.Get("construction_plan_" + planID + "_name"),
                               Content = Loca.Get("construction_plan_" + planID + "_info_text"),
                               Icon = "constructions/" + planID
                           }
                       );

            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Publish(new ShowPopupMessage(this, conf));

            return true;

        }


        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                return true;
            }
        }

        public Type ContextMenu
        {
            get
            {
                return null;
            }
        }
    }

    public class VOStorage : IStorage
    {
        public VOStorage(int space)
        {
            this.Space = space;
        }

        public int Space { get; set; }
    }

}
