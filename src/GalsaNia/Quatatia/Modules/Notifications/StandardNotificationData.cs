/*
 * Plain data carrier for StandardNotification: display texts, an icon name and an optional
 * overlay, prices, extra display data and a close callback.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class StandardNotificationData : INotificationData
    {
        public const string ICON_ERROR = "b_animals_n";

        public string Title { get; set; }
        public string Content { get; set; }
        public string SubTitle { get; set; }
        public string Icon { get; set; }
        public PopupPriority Priority { get; set; }
        /// <summary>
        /// Null means no price row is built; each entry becomes one price view.
        /// </summary>
        public IEnumerable<IBasePrice> Prices { get; set; }
        public string IconOverlay { get; set; }
        public int FixedImageHeight { get; set; }
        public float FixedImageAspect { get; set; }
        /// <summary>
        /// StandardNotification replaces a null value with an empty list.
        /// </summary>
        public List<PopupDisplayData> AdditionalData { get; set; }
        public bool ShowInForeignPark { get; set; }
        public NotificationDelegate OnClose { get; set; }
    }
}
