/*
 * Starts a visit to a friend, view-only when asked, and returns the visited friend.
 */
namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    public interface IFriendVisitManager
    {
        void VisitFriend(IFriend iFriend, bool viewOnly = false);

        IFriendsUiSubject GetVisitingFriend();
    }
}
