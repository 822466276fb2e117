/*
 * Notification filled from standard data. It copies the title and content into its texts and keeps
 * the data's close callback as _onClose. InputLabel and Input are left untouched here.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class ChangeUserNameNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public Text InputLabel;
        public Text Content;

        public InputField Input;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            Content.text = data.Content;
            _onClose = data.OnClose;
        }
    }
}
