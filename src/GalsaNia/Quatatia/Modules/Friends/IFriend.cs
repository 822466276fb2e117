/*
 * Declares a read-only view of a friend: ids for the friend, avatar and invite, evolution level,
 * extension count, population per age group, friendship state, friend level with experience, jobs
 * sum and relation.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IFriend
    {
       
        string    Id              { get; }
        string    Name            { get; }
        int       Evolevel        { get; }
        int       FriendExtensions{ get; }
        int       ChildCount      { get; }
        int       TeenCount       { get; }
        int       AdultCount      { get; }
        int       OldCount        { get; }        
        FriendState State         { get;  }
        string    AvatarId        { get; }
        string    InviteId        { get; }
        int    FriendLevel     { get; }

        int       GetXpForLevel(int level);
        int       CurrentXp       { get; }

        int JobsSum { get; } //some form of Amount
        VORelation Relation { get; }
    }
}
