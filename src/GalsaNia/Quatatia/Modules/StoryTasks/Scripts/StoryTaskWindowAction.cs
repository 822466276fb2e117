/*
 * Carries the story task that StoryTaskWindow.Init focuses, showing that task's campaign list when
 * the window opens.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskWindowAction : BaseWindowAction
    {
        public StoryTaskWindowAction(VOUserStoryTask task)
        {
            StoryTask = task;
        }

        public VOUserStoryTask StoryTask { get; private set; }
    }
}
