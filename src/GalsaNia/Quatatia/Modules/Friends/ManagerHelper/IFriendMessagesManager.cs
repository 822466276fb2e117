/*
 * Sends and fetches messages for a friend and reports whether that friend has unread ones.
 */
using GalsaNia.Core.Game.Entities;


namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    public interface IFriendMessagesManager
    {
        void SendMessage(IFriend friend, string message);
        void GetMessages(IFriend friend);
        bool FriendHasUnreadMessages(IFriend friend);
    }
}
