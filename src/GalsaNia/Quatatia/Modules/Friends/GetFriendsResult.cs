/*
 * Wrapper for the friend list returned by getFriends, held in data.
 */
namespace GalsaNia.Quatatia.Modules.Friends {
    using System.Collections.Generic;

    public class GetFriendsResult {
        public List<VOFriend> data;
    }

}
