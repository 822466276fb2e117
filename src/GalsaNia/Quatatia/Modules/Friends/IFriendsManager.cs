/*
 * Central friends entry point: holds friends info and the invite, visit and message helpers,
 * refreshes friends, counts them and free slots, and takes friend news responses.
 */
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.User;


namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IFriendsManager
    {
        IUserFriendsInfo FriendsInfo { get; }
        IFriendInviteManager Invites { get; }
        IFriendVisitManager Visits { get; }
        IFriendMessagesManager Messages { get; }
        void RefreshFriends();
        int CurrentFriendCount { get; }
        bool HasFriendSlotsLeft { get; }
        void GetFriendNewsComplete(GetFriendNewsResponse response);
    }
}
