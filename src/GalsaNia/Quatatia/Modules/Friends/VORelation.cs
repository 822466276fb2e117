/*
 * Models the link between the user and one friend: a relation id, XP, creation time and one
 * VORelationInfo per side. Each method tells the two sides apart by user id. The entry matching
 * the friend's id is the friend's side, and the first other entry is the user's side.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;


namespace GalsaNia.Quatatia.Modules.Friends
{
    public class VORelation : IRelation
    {
        public VORelation() {}

        public MongoId _id { get; set; }

        public string Id {
            get {
                return _id.Value;
            }
        }

        public List<VORelationInfo> Friends { get; set; }
        public int Xp { get; set; }
        public EpochTime Created { get; set; }

        /// <summary>
        /// Both sides accepted gives Accepted, and either side deleted gives Deleted. Otherwise, a
        /// side still at the enum default marks who has not answered: the user's side gives
        /// FriendInvited, the friend's side gives UserInvited. First throws if either side's entry
        /// is absent.
        /// </summary>
        public FriendState GetCurrentState(MongoId friendId)
        {
            var user = Friends.First(e => e.UserId != friendId);
            var friend = Friends.First(e => e.UserId == friendId);

            if(user.State == FriendState.Accepted && friend.State == FriendState.Accepted)
            {
                return FriendState.Accepted;
            }

            if(user.State == FriendState.Deleted || friend.State == FriendState.Deleted)
            {
                return FriendState.Deleted;
            }

            if(user.State == default(FriendState))
            {
                return FriendState.FriendInvited;
            }

            if(friend.State == default(FriendState))
            {
                return FriendState.UserInvited;
            }

            return FriendState.Deleted;
        }

        /// <summary>
        /// True only when the user's side has a job-done date that DateEqualsToday accepts.
        /// FriendHelped checks the friend's side the same way.
        /// </summary>
        public bool HelpedFriend(MongoId friendId)
        {
            var user = Friends.First(e => e.UserId != friendId);

            return user.JobDoneDate != null && user.JobDoneDate.DateTime.DateEqualsToday();
        }

        public bool FriendHelped(MongoId friendId)
        {
            var friend = Friends.First(e => e.UserId == friendId);

            return friend.JobDoneDate != null && friend.JobDoneDate.DateTime.DateEqualsToday();
        }
    }
}
