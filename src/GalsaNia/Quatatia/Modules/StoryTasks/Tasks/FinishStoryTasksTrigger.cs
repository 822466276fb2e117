/*
 * Acts as the trigger for composite story tasks. It listens for StoryTaskDoneMessage and fires
 * only when the finished task's id is one of the listed sub task ids; the subscription is handed
 * to the base through AddSubscription.
 */
using System;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Tasks {
    public class FinishStoryTasksTrigger : BaseTaskTrigger {

        private string[] _tasks;

        public FinishStoryTasksTrigger (IMessageBus bus, string[] tasks) {
            _tasks = tasks;

            AddSubscription(bus.Subscribe<StoryTaskDoneMessage> (OnStoryTaskDone));
        }

        private void OnStoryTaskDone (StoryTaskDoneMessage msg) {

            if (_tasks.Contains(msg.Task.Id)) {

                Trigger ();
            }


        }
    }
}
