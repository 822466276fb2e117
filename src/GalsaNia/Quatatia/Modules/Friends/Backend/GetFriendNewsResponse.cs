/*
 * Holds the friend-news payload. GetFriendNewsCommand fills it from the batch result, and
 * FriendsManager hands it to its visit, invite and message helpers. It carries points to fetch,
 * the current invite count and the ids of friends who have messages.
 */
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;

namespace GalsaNia.Quatatia.Modules.Friends.Backend
{
    public class GetFriendNewsResponse
    {
        public GetFriendNewsResponse() {}

        public List<PointsToFetch> Points { get; set; }
        [JsonProperty("current_invites")]
        public int CurrentInvites { get; set; }
        [JsonProperty("friends_with_messages")]
        public List<MongoId> FriendsWithMessages { get; set; }
    }
}
