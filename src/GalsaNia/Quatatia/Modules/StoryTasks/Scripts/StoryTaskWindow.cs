/*
 * Runs a two-level story task window: a swipe list of epoch tasks and, for a chosen epoch, a swipe
 * list of its campaign tasks. Init loads the user's story tasks sorted by template Order and pages
 * to the first active, unfinished one. If the opening action names a task, Init switches to that
 * task's campaign list. Tasks whose template type is "evolevelWait" are left out of campaign
 * lists. The swipe providers call the Update delegates to bind a task to a view model and the
 * Reset delegates to clear it, and the close button steps back to the epoch view before it closes
 * the window.
 */
using System.Collections;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskWindow : BaseWindow<StoryTaskWindowAction>
    {

        public SwipeListConfig SwipeListConfig;
        public SwipeListConfig EpochSwipeListConfig;

        public GameObject StoryTaskContainer;
        public GameObject EpochContainer;
        public GameObject ReturnButton;

        private IStoryTaskManager _storyTaskManager;
        private SwipeListContentProvider<CampaignViewModel, VOUserStoryTask> _swipeListContentProvider;
        private SwipeListContentProvider<EpochViewModel, VOUserStoryTask> _epochSwipeListContentProvider;
        private List<VOUserStoryTask> _userTasks;
        /// <summary>
        /// A deferred OrderBy query, so every enumeration re-sorts the source captured in Init.
        /// </summary>
        private IEnumerable<VOUserStoryTask> _epochTasks;
        [SerializeField] private Image _imgEpoch;
        [SerializeField] private Image _imgCampaign;
        /// <summary>
        /// Holds the running fade so that the next epoch bind can stop it before starting another.
        /// </summary>
        private IEnumerator _currentFadeAnim;

        protected override void registerServices()
        {
            base.registerServices();
            _storyTaskManager = _serviceLocator.GetService<IStoryTaskManager>();
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // The null checks make sure each provider is created only once, even if OnAwake runs
            // again.
            if (_swipeListContentProvider == null)
            {
                _swipeListContentProvider = new SwipeListContentProvider<CampaignViewModel, VOUserStoryTask>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateCampaign,
                    ResetDelegate = ResetCampaign
                };
            }
            if(_epochSwipeListContentProvider == null)
            {
                _epochSwipeListContentProvider = new SwipeListContentProvider<EpochViewModel, VOUserStoryTask>(EpochSwipeListConfig)
                {
                    UpdateDelegate = UpdateEpoch,
                    ResetDelegate = ResetEpoch
                };
            }
        }

        protected override void Init()
        {
            base.Init();


            // Relies on registerServices having already set the manager; every later lookup reads
            // this sequence.
            _epochTasks = _storyTaskManager.GetUserStoryTasks().OrderBy(e => e.TaskTemplate.Order);
            _epochSwipeListContentProvider.UpdateData(_epochTasks);
            EpochSwipeListConfig.UpdateDataProvider(_epochSwipeListContentProvider);
            //Set the content to start at the current story task
            _epochSwipeListContentProvider.JumpToPage(GetIndexOfCurrentStoryTask());

            if (_windowAction != null && _windowAction.StoryTask != null)
            {
                FocusStoryTask(_windowAction.StoryTask);
            }
        }

        /// <summary>
        /// Gives the position of the first task that is active and unfinished in sorted order, and
        /// 0 if there is none or before Init. For example, sorted epochs [finished, active, locked]
        /// give 1.
        /// </summary>
        private int GetIndexOfCurrentStoryTask()
        {
            if (_epochTasks != null)
            {
                VOUserStoryTask task = _epochTasks.FirstOrDefault(each => each.Active && !each.IsFinished);
                if (task != null)
                {
                    // ToList re-runs the stable sort, so this index matches the order the epoch
                    // list pages through.
                    return _epochTasks.ToList().IndexOf(task);
                }
            }
            return 0;
        }

        public VOUserStoryTask GetCampaignsEpochTask(VOUserStoryTask campaignStoryTask)
        {
            // Searches only each epoch's direct children and returns null when no epoch lists the
            // task.
            return _epochTasks.FirstOrDefault(e => e.Tasks.Contains(campaignStoryTask));
        }

        /// <summary>
        /// Collects the direct children of every epoch that is not "evolevelWait", skipping null
        /// children and "evolevelWait" children; it goes only one level deep.
        /// </summary>
        public void RefreshUserStoryTasks()
        {
            _userTasks = new List<VOUserStoryTask>();
            foreach (var task in _epochTasks)
            {
                if (string.Equals(task.TaskTemplate.Type, "evolevelWait"))
                {
                    continue;
                }

                foreach (var childTask in task.Tasks)
                {

                    if (childTask != null && !string.Equals(childTask.TaskTemplate.Type, "evolevelWait"))
                    {
                        _userTasks.Add(childTask);
                    }
                }
            }
        }

        public void RefreshStoryTaskList(VOUserStoryTask epoch, int position)
        {
            // The page positions are indexes into this filtered sequence, so callers must compute
            // position against the same filter.
            _swipeListContentProvider.UpdateData(epoch.Tasks.Where(t => t.TaskTemplate.Type != "evolevelWait"));
            SwipeListConfig.UpdateDataProvider(_swipeListContentProvider);
            _swipeListContentProvider.JumpToPage(position);
        }

        public void OnStoryTaskButtonClicked(VOUserStoryTask storyTask)
        {
            FocusStoryTask(storyTask);
        }

        public void FocusStoryTask(VOUserStoryTask storyTask)
        {
            // The view switches before the lookup, so a task that belongs to no epoch leaves the
            // campaign container showing its previous list.
            EpochContainer.SetActive(false);
            StoryTaskContainer.SetActive(true);

            RefreshUserStoryTasks();
            VOUserStoryTask epochTask = GetCampaignsEpochTask(storyTask);
            if (epochTask == null)
            {
                return;
            }

            // The page is the index in the Tasks list with "evolevelWait" entries filtered out,
            // matching the paging in RefreshStoryTaskList.
            RefreshStoryTaskList(epochTask, epochTask.Tasks.Where(t => t.TaskTemplate.Type != "evolevelWait").ToList().IndexOf(storyTask));
        }

        private bool IsChildOf(VOUserStoryTask child, List<VOUserStoryTask> tasks)
        {
            if (tasks != null)
            {
                if (tasks.Contains(child))
                {
                    return true;
                }

                foreach (var e in tasks)
                {
                    if (IsChildOf(child, e.Tasks))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void OnReturnToEpoch()
        {
            StoryTaskContainer.SetActive(false);
            EpochContainer.SetActive(true);
            ReturnButton.SetActive(false);
        }

        public override void OnCloseClicked()
        {
            // While the campaign view is showing, close acts as back. Only from the epoch view
            // does the base close run, and the containers are then reset so the next opening
            // starts at the epochs.
            if (StoryTaskContainer.activeSelf)
            {
                //back button only - goes back in windows
                StoryTaskContainer.SetActive(false);
                EpochContainer.SetActive(true);
            }
            else
            {
                //close sets States closed
                base.OnCloseClicked();
                EpochContainer.SetActive(true);
                StoryTaskContainer.SetActive(false);
            }
        }

        private void UpdateCampaign(CampaignViewModel vm, VOUserStoryTask data, int index)
        {
            // The data must belong to some epoch, because the result of GetCampaignsEpochTask is
            // read without a null check.
            _imgCampaign.sprite = IconUtils.GetIcon(GetCampaignsEpochTask(data).TaskTemplate.Icon);
            vm.MainTask = data;
        }

        private void ResetCampaign(CampaignViewModel vm, int index)
        {
            vm.MainTask = null;
        }

        private void UpdateEpoch(EpochViewModel vm, VOUserStoryTask data, int index)
        {
            // Only the bind for the page now shown changes the background sprite, but every bind,
            // including off-screen pages, restarts the fade.
            if (_epochSwipeListContentProvider.CurrentPageIndex == index)
            {
                _imgEpoch.sprite = IconUtils.GetIcon(data.TaskTemplate.Icon);
            }

            if (_currentFadeAnim != null)
            {
                StopCoroutine(_currentFadeAnim);
            }

            _currentFadeAnim = FadeCoroutine(_imgEpoch);
            StartCoroutine(_currentFadeAnim);

            vm._storyTaskManager = _storyTaskManager;
            vm.StoryTask = data;
        }

        private void ResetEpoch(EpochViewModel vm, int index)
        {
            vm.StoryTask = null;
        }

        /// <summary>
        /// Raises the alpha by the frame time each frame, about 0.017 at 60 fps, over roughly one
        /// second. The alpha is written before time advances, so the last value set stays below 1.
        /// </summary>
        private IEnumerator FadeCoroutine(Image img)
        {
            float time = 0;
            while (time < 1f)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, time / 1);

                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
        }

    }
}
