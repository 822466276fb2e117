/*
 * Standard notification data extended with the friend the notification is about.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendNotificationData : StandardNotificationData
    {
        public FriendNotificationData() {}

        public IFriend Friend { get; set; }
    }
}
