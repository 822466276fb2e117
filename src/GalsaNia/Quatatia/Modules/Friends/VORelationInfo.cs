/*
 * One side of a relation: that user's id, their own state toward the friendship, and their
 * job-done date, which VORelation's help checks read and which may be null.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GalsaNia.Quatatia.Modules.Friends
{


    public class VORelationInfo
    {
        public VORelationInfo() {}

        [JsonProperty("user_id")]
        public MongoId UserId { get; set; }

        public FriendState State { get; set; }

        [JsonProperty("job_done_date")]
        public EpochTime JobDoneDate { get; set; }
    }
}
