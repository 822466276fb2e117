/*
 * Command that completes a user story task. ExecuteCommand stamps the finish time and tells the
 * task's evaluator it is done. AddTransferData puts the task id into the command's payload under
 * "story_task_id". When the command is added, the template's rewards are granted and a
 * StoryTaskDoneMessage is published. After that, either a completion popup or the story task
 * window is shown, depending on the template flags.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Commands;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Modules.Rewards;
    using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
    using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
    using GalsaNia.Quatatia.Services;

    public class StoryTaskDoneCommand : AbstractCommand
    {
        private VOUserStoryTask _storyTask;

        public StoryTaskDoneCommand(VOUserStoryTask storyTask)
        {
            _storyTask = storyTask;
        }

        protected override void ExecuteCommand()
        {
            // The finish time is set before the evaluator's Done call.
            _storyTask.FinishedTime = EpochTime.NOW();
            _storyTask.TaskEvaluator.Done();

        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("story_task_id", _storyTask.StoryTaskId);
        }

        public override string CommandName
        {
            get
            {
                return "storyTaskDone";
            }
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            // Templates without rewards skip the reward manager entirely.
            if (_storyTask.TaskTemplate.Rewards != null)
            {
                var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
                rewardManager.GrantRewards(_storyTask.TaskTemplate.Rewards.ToList());
            }

            // The message carries the template, not the user task. ActiveStoryTasksInfo looks up
            // its views by this object's Id.
            _messageBus.Publish(new StoryTaskDoneMessage(this, _storyTask.TaskTemplate));

            // If both ShowPopup and ShowWindow are set, only the popup is shown.
            if (_storyTask.TaskTemplate.ShowPopup)
            {
                var data = new StoryTaskCompletedNotificationData(_storyTask);
                NotificationButton[] buttons = new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok"), null) };
                var config = new NotificationConfig(typeof(StoryTaskCompletedNotification), buttons, data);
                _messageBus.Publish(new ShowPopupMessage(this, config));
            }
            else if (_storyTask.TaskTemplate.ShowWindow)
            {
                _messageBus.Publish(new Navigate(this, typeof(StoryTaskWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
            }

        }
    }

}
