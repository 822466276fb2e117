/*
 * Opens the invite flow, creates an invite by name, and accepts or deletes a friend's invite.
 */
namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    public interface IFriendInviteManager
    {        
        void OpenFriendInvite();

        void CreateInvite(string name);

        void AcceptInvite(IFriend friend);

        void DeleteInvite(IFriend friend);
    }
}
