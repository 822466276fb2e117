/*
 * Schedules device-local notifications for the game. At initialization it creates a notification
 * component on a new Unity GameObject, registers it with ModuleManager, and cancels and clears
 * existing notifications. ScheduleAll reads the settings service and, for each enabled category,
 * queues one notification per running construction plus the optional play reminders. Every call
 * goes through the module field set in InitializeSelf, so initialization must run before CancelAll
 * or ScheduleAll. Request codes keep the categories apart: 1 and 2 are the play reminders and 3
 * upward are buildings.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using System.Linq;
using Alvario.Modules.Core;
using Alvario.Modules.Notifications;
using Org.BouncyCastle.Security;

namespace Alvario.Stonies.Modules.LocalNotifications
{
    public class LocalNotificationManager : InitializableService
    {
        private INotificationModule _notificationModule;

        public LocalNotificationManager(IMessageBus messageBus)
            : base(messageBus)
        {

        }

        protected override void InitializeSelf()
        {
            // NotificationModule is added as a component, so it needs a GameObject to live on
            // rather than being created with new.
            _notificationModule = new UnityEngine.GameObject("NotificationModule").AddComponent<NotificationModule>();
            ModuleManager.RegisterModule<INotificationModule>(_notificationModule);

            // Both pending and already displayed notifications are removed before
            // IsInitializedSelf is set.
            _notificationModule.CancelAllLocalNotifications();
            _notificationModule.ClearAllNotifications();
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Only scheduled notifications are cancelled here; unlike initialization, displayed ones
        /// are not cleared.
        /// </summary>
        public void CancelAll()
        {
            _notificationModule.CancelAllLocalNotifications();
        }

        public void ScheduleAll()
        {
            // Settings are read fresh on each call. A category whose setting is off schedules
            // nothing.
            ISettings settings = ServiceLocator.Instance.GetService<ISettingsManager>().Settings;

            if (settings.BuildingNotificationsEnabled)
            {
                // get all buildings which are currently in construction
                var buildings = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONSTRUCTIONS).ToList();
                // Building request codes start at 3, after the reminder codes 1 and 2. With three
                // running constructions the codes are 3, 4 and 5, and skipped entities use up no
                // code.
                uint id = 3;

                buildings.ForEach(b =>
                {
                    var constructionProvider = b.GetModule<ConstructionDataProvider>();
                    if (constructionProvider == null)
                        return;

                    // Constructions with no completion time, or one already reached, are skipped,
                    // so only future completions are announced.
                    if (constructionProvider.Data.CompletionTime == null || constructionProvider.Data.CompletionTime.GetRemainingSeconds() <= 0)
                        return;

                    ScheduleBuildingNotification(id, constructionProvider);
                    id++;
                });
            }

            if (settings.PlayReminder24Enabled)
                SchedulePlayReminder(NotificationTypes.PlayReminder24);

            if (settings.PlayReminder7Enabled)
                SchedulePlayReminder(NotificationTypes.PlayReminder7);
        }

        private void ScheduleBuildingNotification(uint notificationId, ConstructionDataProvider dataProvider)
        {
            try
            {
                // Any exception here, from the plan lookup, localization or scheduling, is caught
                // and logged below. One failing building therefore does not stop the loop in
                // ScheduleAll.
                IConstructionPlan plan = ServiceLocator.Instance.GetService<IConstructionManager>().GetPlan(dataProvider.Template.construction_plan_id);

                // The {0} placeholder in the title is replaced by the plan's localized name,
                // looked up under construction_plan_<id>_name.
                string actionButtonText = Loca.Get("notification_building_finished_title").Replace("{0}", Loca.Get("construction_plan_" + (string)plan.Id + "_name"));
                string notificationText = Loca.Get("notification_building_finished_desc");

                UnityEngine.Debug.Log("Scheduling building notification. Time: " + dataProvider.Data.CompletionTime.GetRemainingSeconds());

                // The fire time is local now plus the remaining seconds. For example, 90 seconds
                // remaining at 14:00:00 fires at 14:01:30.
                UniqueNotification notification = new UniqueNotification
                {
                    ActionButtonText = actionButtonText,
                    NotificationText = notificationText,
                    FireDateTime = DateTime.Now + TimeSpan.FromSeconds(dataProvider.Data.CompletionTime.GetRemainingSeconds()),
                    RequestCode = notificationId,
                    Vibrate = true,
                    ShowLight = true
                };

                _notificationModule.ScheduleLocalNotification(notification);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogWarning("Could not schedule building notification! " + exception);
            }
        }

        private void SchedulePlayReminder(NotificationTypes type)
        {
            DateTime fireDateTime;
            string actionButtonText;
            string notificationText;
            switch (type)
            {
                case NotificationTypes.PlayReminder24:
                    // Fires at 20:00 local time on the next calendar day, whatever the current
                    // hour. Called at 23:30 on the 4th, it fires on the 5th at 20:00, only 20.5
                    // hours later.
                    DateTime tomorrow = DateTime.Today + TimeSpan.FromDays(1);
                    fireDateTime = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 20, 0, 0, DateTimeKind.Local);
                    actionButtonText = Loca.Get("notification_playreminder24_title");
                    notificationText = Loca.Get("notification_playreminder24_desc");
                    break;

                case NotificationTypes.PlayReminder7:
                    // Exactly seven days from now, keeping the current time of day.
                    fireDateTime = DateTime.Now + TimeSpan.FromDays(7);
                    actionButtonText = Loca.Get("notification_playreminder7_title");
                    notificationText = Loca.Get("notification_playreminder7_desc");
                    break;

                default:
                    // Building values and any other non-reminder value are rejected here.
                    throw new InvalidParameterException("Please only schedule play reminders!");
            }

            // The request code is the enum value itself, 1 or 2, so neither reminder shares a code
            // with the building codes from 3 upward.
            UniqueNotification notification = new UniqueNotification
            {
                ActionButtonText = actionButtonText,
                NotificationText = notificationText,
                FireDateTime = fireDateTime,
                RequestCode = (uint)type,
                Vibrate = true,
                ShowLight = true
            };

            _notificationModule.ScheduleLocalNotification(notification);
        }

        protected override void DeInitializeSelf()
        {

        }

        /// <summary>
        /// The values fix request codes: the reminders cast directly to 1 and 2, and Building1 to
        /// Building9 span 3 to 11. ScheduleAll counts building codes with its own counter starting
        /// at 3 rather than using these members.
        /// </summary>
        private enum NotificationTypes
        {
            // play reminders
            PlayReminder24 = 1,
            PlayReminder7,

            // building notification
            Building1 = 3,
            Building2,
            Building3,
            Building4,
            Building5,
            Building6,
            Building7,
            Building8,
            Building9
        }
    }
}
