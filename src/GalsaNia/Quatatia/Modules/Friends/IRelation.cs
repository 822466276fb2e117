/*
 * A relation record with its friends list, experience and creation time, answering state and help
 * questions per friend id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public interface IRelation
    {


        string Id { get; }
        List<VORelationInfo> Friends { get; }
        int Xp { get; }
        EpochTime Created { get; }
        FriendState GetCurrentState(MongoId friendId);
        bool HelpedFriend(MongoId friendId);
        bool FriendHelped(MongoId friendId);
    }
}
