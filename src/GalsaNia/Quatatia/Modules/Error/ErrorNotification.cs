/*
 * Error popup view and its data. Init copies title and content into the text fields, shows and
 * fills the icon only when an Image is assigned and an icon key is given, and hands the data's
 * close callback to the base notification. The data always reports error priority.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class ErrorNotification : AbstractNotification<ErrorNotificationData>
    {
        public Text Title, Content;
        public Image Icon;

        protected override void Init()
        {
            base.Init();
            Title.text = _notificationData.Title;
            Content.text = _notificationData.Content;

            if (Icon != null && !string.IsNullOrEmpty(_notificationData.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = IconUtils.GetIcon(_notificationData.Icon);
            }
            _onClose = _notificationData.OnClose;
        }
    }

    public class ErrorNotificationData : INotificationData
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public PopupPriority Priority { get { return PopupPriority.PRIORITY_ERROR; } }

        public bool ShowInForeignPark { get; set; }

        public NotificationDelegate OnClose { get; set; }

        public string Icon { get; set; }

        public int FixedImageHeight { get; set; }

        public float FixedImageAspect { get; set; }
    }
}
