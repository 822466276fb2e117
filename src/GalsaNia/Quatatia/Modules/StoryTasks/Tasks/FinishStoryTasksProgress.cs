/*
 * Supplies progress for composite story tasks: progress is how many of the listed ids the manager
 * reports done, so ids a, b and c with a and c done give 2. The start count is always 0, so
 * progress is absolute.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Tasks {
    public class FinishStoryTasksProgress : ITaskProgress {

        private IStoryTaskManager _storyTaskManager;
        private string[] _tasks;

        public FinishStoryTasksProgress (IStoryTaskManager storyTaskManager, string[] tasks) {
            _storyTaskManager = storyTaskManager;
            _tasks = tasks;
        }

        public float CalcProgress () {
            int progress = 0;

            foreach (string task in _tasks) {
                if (_storyTaskManager.IsStoryTaskDone(task)) {
                    progress++;
                }
            }

            return progress;
        }

        public float CalcStartCount () {
            return 0;
        }
    }
}
