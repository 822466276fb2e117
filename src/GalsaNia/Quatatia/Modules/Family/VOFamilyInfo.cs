/*
 * Holds a building's family state as deserialized by Newtonsoft.Json. It stores the ids of the
 * building, its employees and the couple, plus the pending baby's completion time, count, skill
 * points, name id and gender. The snake_case JsonProperty names map backend fields to these
 * properties.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;


namespace GalsaNia.Quatatia.Modules.Family
{

    public class VOFamilyInfo
    {
        public VOFamilyInfo()
        {
        }


        public MongoId BuildingInstanceId { get; set; }

        public List<MongoId> Employees { get; set; }
        /// <summary>
        /// Read by position elsewhere: index 0 and index 1 are the two partners.
        /// </summary>
        public List<MongoId> Couple { get; set; }
        [JsonProperty("baby_completion_time")]
        public EpochTime BabyCompletionTime { get; set; }
        [JsonProperty("baby_count")]
        public int BabyCount { get; set; }
        [JsonProperty("baby_skill_points")]
        public ulong BabySkillPoints { get; set; }
        [JsonProperty("baby_name_id")]
        public string BabyNameId { get; set; }
        [JsonProperty("baby_gender")]
        public Gender BabyGender { get; set; }
    }
}
