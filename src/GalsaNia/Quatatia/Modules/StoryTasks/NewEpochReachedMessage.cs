/*
 * Message pairing a user story task with an epoch level number. Both fields are readonly and set
 * only by the constructor.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Tasks;

    public class NewEpochReachedMessage : MessageBase
    {
        public readonly VOUserStoryTask Task;
        public readonly int EpochLevel;

        public NewEpochReachedMessage(object sender, VOUserStoryTask task, int epochLevel) : base(sender)
        {
            this.Task = task;
            this.EpochLevel = epochLevel;
        }
    }
}
