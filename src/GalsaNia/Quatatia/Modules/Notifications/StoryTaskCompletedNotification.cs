/*
 * Popup announcing one finished story task. ProcessData only stores the task and resets the cached
 * amount. Init plays a sound, builds the view and switches on the effect. CreateStoryTaskCompleted
 * clears old entries and adds one entry with the task's done text, its icon and its progress shown
 * as amount/amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    using Helper;
    using GalsaNia.Quatatia.Modules.Sound;
    using GalsaNia.Quatatia.Modules.StoryTasks;
    using Messages;

    public class StoryTaskCompletedNotification : AbstractNotification<StoryTaskCompletedNotificationData>
    {
        public LayoutGroup CompletedStoryTasks;
        public GameObject StoryTaskCompletedTaskPrefab;
        public GameObject Effect;

        public Text DoneText;

        VOUserStoryTask _storyTask;

        string _storyTaskAmount;

        protected override void ProcessData(StoryTaskCompletedNotificationData data)
        {
            this._storyTask = data.StoryTask;
            // Reset so that an amount from a task shown earlier cannot carry over.
            this._storyTaskAmount = null;
        }

        protected override void Init()
        {
            base.Init();
            this._serviceLocator.GetService<ISoundManager>().PlaySound("main_task");

            this.CreateStoryTaskCompleted();
            this.Effect.SetActive(true);
        }

        public void CreateStoryTaskCompleted()
        {
            // Old entries are removed first, so a null task leaves the list empty.
            this.CompletedStoryTasks.transform.DestroyChildren();
            if (this._storyTask != null)
            {
                this.DoneText.text = this._storyTask.TaskTemplate.DescriptionDone;
                GameObject taskObject = Instantiate(this.StoryTaskCompletedTaskPrefab);
                taskObject.transform.SetParent(this.CompletedStoryTasks.transform, false);
                StoryTaskCompletedViewModel task = taskObject.GetComponent<StoryTaskCompletedViewModel>();
                // If the prefab has no StoryTaskCompletedViewModel, the entry keeps the prefab's
                // own icon and text.
                if (task != null)
                {
                    // An icon provider on the evaluator takes precedence over the template's icon
                    // name.
                    if (this._storyTask.TaskEvaluator.IconProvider != null)
                    {
                        task.Icon.sprite = this._storyTask.TaskEvaluator.IconProvider.GetIcon();
                    }
                    else
                    {
                        task.Icon.sprite = GalsaNia.Quatatia.Helper.IconUtils.GetIcon(this._storyTask.TaskTemplate.Icon);
                    }

                    // Example: Params with "amount" set to "5" shows "5/5". Without the key the
                    // amount stays null and the progress text is hidden.
                    if (this._storyTask.TaskTemplate.Params != null && this._storyTask.TaskTemplate.Params.ContainsKey("amount"))
                    {
                        this._storyTask.TaskTemplate.Params.TryGetValue("amount", out this._storyTaskAmount);
                    }

                    if (this._storyTaskAmount != null)
                    {
                        task.ProgressText.text = this._storyTaskAmount + "/" + this._storyTaskAmount;
                    }
                    else
                    {
                        task.ProgressText.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
