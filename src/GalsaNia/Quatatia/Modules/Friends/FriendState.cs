namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Stage of a friendship invitation between two players.
    /// </summary>
    public enum FriendState
    {
        Invite,         // either friend or user not registered
        UserInvited,    // friend registered, user invite not accepted
        FriendInvited,  // user registered, friend invite not accepted
        Accepted,       // both are registered, both accepted the invitation
        Deleted         // this entrt will be deleted in next refresh
    }
}
