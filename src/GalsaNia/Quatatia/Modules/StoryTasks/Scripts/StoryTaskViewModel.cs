/*
 * Shows one user story task as a row with its title, check mark, lock and icon, and either a
 * progress text or a button that expands its sub-tasks. Assigning StoryTask redraws the row.
 * ShowSubTasks and HideSubTasks create and destroy child rows from StorySubTaskPrefab, and each
 * child is itself a StoryTaskViewModel, so sub-tasks nest level by level. The expand, collapse and
 * Toggle calls do nothing until the first assignment has drawn the row, and every child row joins
 * the parent's toggle group.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskViewModel : ViewModelBehavior
    {
        public Text Title;
        public Text Progress;
        public Image Lock;
        public Image Check;
        public Image Icon;
        public Toggle Selection;

        public GameObject StorySubTaskPrefab;
        public Button ShowSubTasksButton;
        public Button ShowSubTasksButtonExpanded;
        public LayoutGroup SubTaskContainer;

        /// <summary>
        /// Backing field that is written only through StoryTask, so every assignment also redraws
        /// the row.
        /// </summary>
        private VOUserStoryTask _storyTask;
        /// <summary>
        /// Set by the first Refresh, and checked by ShowSubTasks, HideSubTasks and Toggle so they
        /// never read StoryTask or touch child rows before it exists.
        /// </summary>
        private bool _refreshed;
        /// <summary>
        /// Child rows this instance created; HideSubTasks destroys them and empties the list.
        /// </summary>
        private System.Collections.Generic.List<GameObject> _subTasks = new System.Collections.Generic.List<GameObject>();

        public VOUserStoryTask StoryTask
        {
            get { return _storyTask; }
            // The value must not be null, because Refresh reads its members straight away.
            set
            {
                _storyTask = value;
                Refresh();
            }
        }

        void Awake()
        {
            // The field initializer normally supplies the list; it is only rebuilt here if it is
            // null at wake-up.
            if (_subTasks == null)
            {
                _subTasks = new System.Collections.Generic.List<GameObject>();
            }
        }

        private void Refresh()
        {
            _refreshed = true;

            Title.text = StoryTask.TaskTemplate.Title;
            Check.gameObject.SetActive(StoryTask.TaskEvaluator.IsFinished);

            // An icon from the evaluator's provider takes priority over the template's icon name.
            if (StoryTask.TaskEvaluator.IconProvider != null)
            {
                Icon.sprite = StoryTask.TaskEvaluator.IconProvider.GetIcon();
            }
            else
            {
                Icon.sprite = IconUtils.GetIcon(StoryTask.TaskTemplate.Icon);
            }

            Lock.gameObject.SetActive(!StoryTask.Active);
            // Starts hidden; ShowSubTasks turns it on once child rows have been built.
            ShowSubTasksButtonExpanded.gameObject.SetActive(false);
            Icon.gameObject.SetActive(StoryTask.Active && !StoryTask.IsFinished);

            // Only a null Tasks list makes the row a leaf with progress text; an empty list still
            // shows the expand button.
            if (StoryTask.Tasks != null)
            {
                ShowSubTasksButton.gameObject.SetActive(true);
                Progress.gameObject.SetActive(false);

                // if task is active expand list
                if (StoryTask.Active && !StoryTask.IsFinished)
                {
                    // The child rows run Refresh too, so active, unfinished tasks keep opening
                    // level by level down the tree.
                    ShowSubTasks();
                }
            }
            else
            {
                ShowSubTasksButton.gameObject.SetActive(false);
                Progress.gameObject.SetActive(true);

                Progress.text = StoryTask.TaskEvaluator.ProgressText;
            }
        }

        public void ShowSubTasks()
        {
            if (!_refreshed || StoryTask.Tasks == null)
            {
                return;
            }

            HideSubTasks();

            foreach (var element in StoryTask.Tasks)
            {
                // Rows from an earlier call are removed above, so each sub-task is listed once.
                var sub = Instantiate(StorySubTaskPrefab);
                sub.transform.SetParent(SubTaskContainer.transform, false);

                var viewModel = sub.GetComponent<StoryTaskViewModel>();
                viewModel.StoryTask = element;
                // Every row in the tree shares one toggle group, so selection is coordinated
                // across all levels.
                viewModel.Selection.group = Selection.group;

                _subTasks.Add(sub);
            }

            ShowSubTasksButtonExpanded.gameObject.SetActive(true);
            ShowSubTasksButton.gameObject.SetActive(false);
        }

        public void HideSubTasks()
        {
            if (!_refreshed)
            {
                return;
            }

            foreach (var element in _subTasks)
            {
                // Unity's Destroy takes effect at the end of the frame, but the list is cleared at
                // once, so a later ShowSubTasks starts with an empty list.
                Destroy(element);
            }

            _subTasks.Clear();

            ShowSubTasksButtonExpanded.gameObject.SetActive(false);
            ShowSubTasksButton.gameObject.SetActive(true);

        }

        public void Toggle(bool on)
        {
            // A null or empty sub-task list makes Toggle do nothing, although ShowSubTasks would
            // still accept an empty list.
            if (!_refreshed || StoryTask.Tasks == null || StoryTask.Tasks.Count == 0)
            {
                return;
            }

            if (on == false)
            {
                HideSubTasks();
            }
            else
            {
                ShowSubTasks();
            }
        }
    }
}
