/*
 * Outcomes of validating an invite; Invite, UserInvited, FriendInvited, Accepted and Deleted reuse
 * FriendState names.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum ValidateInviteState
    {
        New,
        Email,
        Unknown,
        User,
        Accepted,
        Deleted,
        Amount,
        Occupied,
        Blocked,
        ConnectionError,
        Invite,
        UserInvited,
        FriendInvited,
        Friendfeature
    }
}
