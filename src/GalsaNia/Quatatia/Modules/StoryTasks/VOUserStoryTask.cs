/*
 * Holds the player state for one story task: whether it is unlocked, the saved start count, its
 * finish time and its sub task entries, plus the evaluator and template attached at runtime.
 * CreateFromTemplate mirrors a template tree as inactive, unfinished entries with zero start
 * counts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.StoryTasks {
    public class VOUserStoryTask {
        [JsonProperty ("story_task_id")]
        public string StoryTaskId { get; set; }
        public bool Active { get; set; }
        [JsonProperty ("start_count")]
        public int StartCount { get; set; }
        public List<VOUserStoryTask> Tasks { get; set; }
        [JsonProperty ("finished_time")]
        public EpochTime FinishedTime { get; set; } 

        public ITask TaskEvaluator { get; set; }

        /// <summary>
        /// A task counts as finished exactly when a finish time is present.
        /// </summary>
        public bool IsFinished {
            get {
                return FinishedTime != null;
            }
        }

        public IStoryTask TaskTemplate { get; set; }

        public static VOUserStoryTask CreateFromTemplate (VOStoryTask template) {
            
            VOUserStoryTask task = new VOUserStoryTask {
                StoryTaskId = template.Id,
                Active = false,
                StartCount = 0,
                FinishedTime = null,
                TaskTemplate = template
            };

            if (template.SubTasks != null) {
                task.Tasks = new List<VOUserStoryTask> ();

                // Each sub template is cast to VOStoryTask and turned into an entry recursively,
                // keeping the template's sub task order.
                foreach (VOStoryTask taskTemplate in template.SubTasks) {
                    task.Tasks.Add (CreateFromTemplate (taskTemplate));
                }
            }

            return task;
        }
    }
}
