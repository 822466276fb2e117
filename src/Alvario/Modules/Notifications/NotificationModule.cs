/*
 * Schedules and cancels by RequestCode in one dictionary. Dispose and CancelAllLocalNotifications
 * both empty it, and a null request raises ErrorHandler.
 */
using System;
using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine;

namespace Alvario.Modules.Notifications
{
    // Keeps the local notifications scheduled for the device. The device side (showing them at
    // their time) has nothing to stand on here, so the schedule is only kept and logged.
    public class NotificationModule : MonoBehaviour, INotificationModule
    {
        /// <summary>
        /// One entry per RequestCode: scheduling a code again replaces the earlier notification.
        /// </summary>
        private readonly Dictionary<uint, AlvarioNotification> _scheduled = new Dictionary<uint, AlvarioNotification>();

        public event EventHandler<NotificationModuleEventArgs> ErrorHandler;

        public void OnRegister()
        {
        }

        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Empties the schedule like CancelAllLocalNotifications; scheduling still works
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            _scheduled.Clear();
        }

        public void ScheduleLocalNotification(AlvarioNotification notification)
        {
            // A null request stores nothing and raises ErrorHandler with empty args, if anyone is
            // subscribed.
            if (notification == null)
            {
                if (ErrorHandler != null)
                {
                    ErrorHandler(this, new NotificationModuleEventArgs());
                }
                return;
            }
            _scheduled[notification.RequestCode] = notification;
            Debug.Log("Local notification " + notification.RequestCode + " at " + notification.FireDateTime + ": " + notification.NotificationText);
        }

        public void CancelLocalNotification(AlvarioNotification notification)
        {
            // A null request is ignored, and an unknown code leaves the table unchanged.
            if (notification != null)
            {
                _scheduled.Remove(notification.RequestCode);
            }
        }

        public void CancelAllLocalNotifications()
        {
            _scheduled.Clear();
        }

        public void ClearAllNotifications()
        {
        }
    }
}
