/*
 * Describes one friend as deserialized from the backend, and derives state, invite id, level and
 * XP from its relation object. Level and XP follow a square law: FriendLevel is floor(sqrt(xp) /
 * 10) and GetXpForLevel returns (level * 10) squared. The two therefore agree at level boundaries.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends
{



    public class VOFriend : IFriend
    {
        public VOFriend() {}

        public MongoId _id { get; set; }
        public string Id {
            get {
                return _id.Value;
            }
        }

        /// <summary>
        /// Evaluated on every read by passing this friend's id to the relation, so it reflects the
        /// relation's current entries.
        /// </summary>
        public FriendState State {
            get {
                return Relation.GetCurrentState(Id);
            }
        }

        [JsonProperty("login")]
        public string Name { get; set; }
        [JsonProperty("avatar_id")]
        public string AvatarId { get; set; }

        public int Evolevel { get; set; }

        [JsonProperty("extension_count")]
        public int FriendExtensions { get; set; }
        [JsonProperty("child_count")]
        public int ChildCount { get; set; }
        [JsonProperty("teen_count")]
        public int TeenCount { get; set; }
        [JsonProperty("adult_count")]
        public int AdultCount { get; set; }
        [JsonProperty("old_count")]
        public int OldCount { get; set; }

        public DateTime Created { get; set; }

        public VORelation Relation { get; set; }

        /// <summary>
        /// The invite id is the relation's id; friend actions such as messages and job-done calls
        /// take this value.
        /// </summary>
        public string InviteId {
            get {
                return Relation.Id;
            }
        }

        public int FriendLevel {
            get {
                // Example: xp 2500 gives a square root of 50, and 50 / 10 is level 5. Xp 2499
                // gives about 4.999, which is floored to 4.
                return Mathf.FloorToInt(Mathf.Sqrt(Relation.Xp)/10);
            }
        }

        public int GetXpForLevel(int level)
        {
            // Example: level 5 gives 50 squared, 2500, the least xp at which FriendLevel reports
            // 5.
            return (int)Mathf.Pow(level*10,2);
        }

        public int CurrentXp {
            get {
                return Relation.Xp;
            }
        }

        [JsonProperty("employee_count")]
        public int EmployeeCount { get; set; }

        public int JobsSum {
            get {
                // Returns the employee count unchanged.
                return EmployeeCount;
            }
        }
    }
}
