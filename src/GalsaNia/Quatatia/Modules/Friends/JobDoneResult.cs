/*
 * Reply to a job-done call: the points granted and the invite id, mapped from snake_case JSON
 * names.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class JobDoneResult
    {
        public JobDoneResult() {}

        [JsonProperty("granted_points")]
        public int GrantedPoints { get; set; }

        [JsonProperty("invite_id")]
        public MongoId InviteId { get; set; }
    }
}
