/*
 * Notification that sets only its title from the standard data. The input field is not read or
 * cleared by this class.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendInviteNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public InputField InputField;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
        }
    }
}
