/*
 * Message saying a story task was finished. It carries the task, which can only be set inside the
 * class.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
    using GalsaNia.Core.Messages;

    public class StoryTaskDoneMessage : MessageBase
    {
        public StoryTaskDoneMessage(object sender, IStoryTask task) : base(sender)
        {
            this.Task = task;
        }

        public IStoryTask Task { get; private set; }
    }
}
