/*
 * Holds the JSON template for one story task, possibly with nested sub tasks. The write-only Tasks
 * setter converts the deserialized list into SubTasks, and a null list leaves SubTasks unchanged.
 * Title and the two descriptions are localized strings fetched on first read with keys built from
 * Id, so Id "5" gives "story_task_5_name", and they are then cached.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.StoryTasks {

    public class VOStoryTask : IStoryTask {

        [JsonProperty ("_id")]
        public string Id { get; set; }

        public string Type { get; set; }

        [JsonProperty ("icon")]
        public string Icon { get; set; }

        public Dictionary<string, string> Params { get; set; }

        private IEnumerable<IStoryTask> _storyTasks;

        /// <summary>
        /// There is only a setter; sub tasks are read through SubTasks.
        /// </summary>
        public List<VOStoryTask> Tasks {
            set {
                if (value != null) {
                    SubTasks = value.Cast<IStoryTask>();
                }
            }
        }               

        public VOReward[] Rewards { get; set; }

        [JsonProperty ("show_popup")]
        public bool ShowPopup { get; set; }

        [JsonProperty ("show_window")]
        public bool ShowWindow { get; set; }

        public int Order { get; set; }

        public IEnumerable<IStoryTask> SubTasks {
            get {
                return _storyTasks;
            }
            set {
                _storyTasks = value;
            }
        }

        private string _title;
        public string Title {
            get {
                // The cached value is kept even if Id changes later, and a null lookup result is
                // fetched again on the next read.
                if (_title == null) {
                    _title = Services.Loca.Get ("story_task_" + Id + "_name");
                }

                return _title;
            }
        }

        private string _description;
        public string Description {
            get {

                if (_description == null) {
                    _description = Services.Loca.Get ("story_task_" + Id + "_description_task");
                }

                return _description;
            }
        }

        private string _descriptionDone;
        public string DescriptionDone {
            get {

                if (_descriptionDone == null) {
                    _descriptionDone = Services.Loca.Get ("story_task_" + Id + "_description_done");
                }

                return _descriptionDone;
            }
        }
    }
}
