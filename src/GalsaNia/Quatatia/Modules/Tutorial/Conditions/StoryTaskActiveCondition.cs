/*
 * Tracks whether the story task named by the storyTask parameter is active, as reported by the
 * story task manager. The state is checked at activation, when story tasks are received, and when
 * any story task is done.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class StoryTaskActiveCondition : TutorialCondition
    {
        private string _storyTask;

        public StoryTaskActiveCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            if (param.GetAttribute("name", string.Empty) == "storyTask")
            {
                _storyTask = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<StoryTasksReceivedMessage>(OnStoryTasksReceived));
            Subscribed(_bus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone));

            if (ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskActive(_storyTask))
            {
                // Checking at activation lets a task that is already active count without waiting
                // for a message.
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }

        private void OnStoryTasksReceived(StoryTasksReceivedMessage msg)
        {
            if (ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskActive(_storyTask))
            {
                // Each check that finds the task active adds one, so the same active task can
                // count again on later messages.
                Progress++;
            }
        }

        private void OnStoryTaskDone(StoryTaskDoneMessage msg)
        {
            if (ServiceLocator.Instance.GetService<IStoryTaskManager>().IsStoryTaskActive(_storyTask))
            {
                // A done message for any task triggers this check, because the message itself is
                // not inspected.
                Progress++;
            }
        }
    }
}
