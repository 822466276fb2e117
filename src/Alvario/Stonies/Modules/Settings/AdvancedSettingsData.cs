/*
 * Plain data holder implementing INotificationData, with a title, content, popup priority and
 * foreign-park flag, plus an ISettings reference carried alongside them.
 */
using UnityEngine;

using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Settings.Messages;

namespace Alvario.Stonies.Modules.Settings
{
    /// <summary>
    /// VO for advanced settings notification.
    /// </summary>
    public class AdvancedSettingsData : INotificationData
    {
        public string Title { get; set; }


        public string Content { get; set; }


        public PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }

        /// <summary>
        /// Nothing in this class fills or checks this reference, so it stays null unless the
        /// creator sets it.
        /// </summary>
        public ISettings Settings { get; set;}
    }
}
