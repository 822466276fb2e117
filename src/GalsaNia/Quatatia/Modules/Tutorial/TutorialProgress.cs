/*
 * Serialisation shapes for saved tutorial progress. A TutorialProgress holds a list of
 * ProgressEntry records, each naming a step, and each entry lists a progress count per condition
 * id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class ConditionProgress
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("progress")]
        public int Progress { get; set; }
    }

    public class ProgressEntry
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("stepID")]
        public string StepId { get; set; }

        /// <summary>
        /// The JSON key is spelled "fullfilled", so stored data must use that spelling.
        /// </summary>
        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }

        [JsonProperty("conditions")]
        public List<ConditionProgress> ConditionsProgress { get; set; }
    }

    public class TutorialProgress
    {
        /// <summary>
        /// Without a JsonProperty attribute, Type and Progress are written under their property
        /// names.
        /// </summary>
        public string Type { get; set; }

        [JsonProperty("fullfilled")]
        public bool Fulfilled { get; set; }

        public List<ProgressEntry> Progress { get; set; }
    }
}
