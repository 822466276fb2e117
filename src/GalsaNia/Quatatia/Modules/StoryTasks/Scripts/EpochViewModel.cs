/*
 * Shows one epoch, a user story task with its own sub-tasks, by title and description. If the
 * manager is set, it also switches between two panels. An epoch that is active or finished shows a
 * button for each sub-task. Any other epoch shows a preview of its unlocks and the rewards of the
 * epoch before it. That earlier epoch is found by sorting all user story tasks by template Order.
 * Assigning StoryTask runs Refresh, so _storyTaskManager must be set before that for the panels to
 * be filled.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Quatatia.Modules.Rewards;
    using GalsaNia.Quatatia.Modules.Rewards.Scripts;
    using UnityEngine;
    using UnityEngine.UI;
    using Button = UnityEngine.UI.Button;



    public class EpochViewModel : ViewModelBehavior
    {
        public Text Title;
        public Text Content;
        public GameObject EpochPrefab;
        public HorizontalLayoutGroup EpochContent;
        public HorizontalLayoutGroup StroyTaskUnlockables;
        public HorizontalLayoutGroup StoryTaskRewards;
        public RewardViewModel StoryTaskRewardPrefab;
        public GameObject ActiveStoryTaskContainer;
        public GameObject UnlockablesConatiner;
        public Text TxtUnlockables;

        VOUserStoryTask _storyTask;
        /// <summary>
        /// Public field set from outside. While it is null, Refresh only fills the texts.
        /// </summary>
        public IStoryTaskManager _storyTaskManager;
        public IStoryTask _currentStoryTask;

        public VOUserStoryTask StoryTask
        {
            get
            {
                return _storyTask;
            }
            set
            {
                _storyTask = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            if (this.Title != null)
            {
                this.Title.text = this.StoryTask.TaskTemplate.Title;
            }

            if (this.Content != null)
            {
                this.Content.text = this.StoryTask.TaskTemplate.Description;
            }

            if (_storyTaskManager != null)
            {
                // Active or finished epochs show their sub-task buttons; all others show the
                // locked preview.
                if (_storyTaskManager.IsStoryTaskActive(_storyTask.StoryTaskId) || _storyTask.IsFinished)
                {
                    ActiveStoryTaskContainer.gameObject.SetActive(true);
                    UnlockablesConatiner.gameObject.SetActive(false);
                    AddStoryTaskButtons();
                }
                else
                {
                    ActiveStoryTaskContainer.gameObject.SetActive(false);
                    UnlockablesConatiner.gameObject.SetActive(true);
                    AddStoryTaskUnlockables();

                }
            }
        }


        public void AddStoryTaskButtons()
        {
            this.EpochContent.transform.DestroyChildren();
            // Tasks is enumerated without a check, so it must be non-null here.
            foreach (var subTask in this.StoryTask.Tasks)
            {
                // "evolevelWait" sub-tasks get no button, matching the active task list.
                if (string.Equals(subTask.TaskTemplate.Type, "evolevelWait"))
                {
                    continue;
                }

                var go = Instantiate(this.EpochPrefab);
                go.transform.SetParent(this.EpochContent.transform, false);
                var storyTaskButtonVM = go.GetComponent<StoryTaskButtonViewModel>();
                storyTaskButtonVM.StoryTask = subTask;
            }
        }

        public void AddStoryTaskUnlockables()
        {
            StroyTaskUnlockables.transform.DestroyChildren();
            var unlocks = _storyTaskManager.GetEpochUnlocks(_storyTask.StoryTaskId);

            // With null unlocks, the unlocks label keeps whatever state it had.
            if (unlocks != null)
            {
                var allunlocks = unlocks.ToList();
                if (allunlocks.Any())
                {
                    foreach (var unlockable in allunlocks)
                    {
                        RewardViewModel storyTaskRewardPrefabInstance = Instantiate(StoryTaskRewardPrefab);
                        storyTaskRewardPrefabInstance.transform.SetParent(StroyTaskUnlockables.transform, false);
                        storyTaskRewardPrefabInstance.Reward = unlockable;
                    }
                    TxtUnlockables.gameObject.SetActiveWithCheck(true);
                }
                else
                {
                    TxtUnlockables.gameObject.SetActive(false);
                }
            }
            StoryTaskRewards.transform.DestroyChildren();


            // IndexOf gives -1 when the epoch is not in the list and 0 for the first one; in both
            // cases there is no previous epoch. With orders 1, 2 and 3, the epoch with order 2
            // sits at index 1, so the rewards of the order 1 epoch are shown.
            List<VOUserStoryTask> sortedStorTasks = _storyTaskManager.GetUserStoryTasks().OrderBy(e => e.TaskTemplate.Order).ToList();
            int index = sortedStorTasks.IndexOf(_storyTask);
            VOUserStoryTask previousStorytask = null;

            if(index > 0)
            {
                previousStorytask = sortedStorTasks[index - 1];
            }

            if (previousStorytask == null)
            {
                // The rewards container was already cleared above, so it stays empty.
                return;
            }

            foreach (var item in _storyTaskManager.GetEpochRewards(previousStorytask.StoryTaskId))
            {
                RewardViewModel storyTaskRewardPrefabInstance = Instantiate(StoryTaskRewardPrefab);
                storyTaskRewardPrefabInstance.transform.SetParent(StoryTaskRewards.transform, false);
                storyTaskRewardPrefabInstance.Reward = item;
            }
        }
    }
}
