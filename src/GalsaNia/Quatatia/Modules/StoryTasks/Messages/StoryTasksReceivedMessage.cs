/*
 * Message with no data beyond its sender. ActiveStoryTasksInfo waits for it before building any
 * task views.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Messages
{
	using GalsaNia.Core.Messages;

	public class StoryTasksReceivedMessage : MessageBase
	{
        public StoryTasksReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
