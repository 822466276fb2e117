/*
 * Data type for the helped-friend notification, adding nothing to StandardNotificationData.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    internal class HelpedFriendNotificationData : StandardNotificationData
    {
    }
}
