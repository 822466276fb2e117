/*
 * Shows one main story task with its sub-tasks as toggle entries in QuestContent. Assigning
 * MainTask rebuilds everything. For an active main task, the first unfinished sub-task is followed
 * down to its deepest unfinished task. The entry under QuestContent that shows that task is
 * selected and scrolled into view. If no entry matches, nothing is selected. Clicking an entry
 * calls StoryTaskSelected, which selects it and scrolls to it the same way.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using System.Linq;
    using GalsaNia.Core.DataBinding;
    using UnityEngine;
    using UnityEngine.UI;

    public class CampaignViewModel : ViewModelBehavior
    {
        public Text Title;
        public Text Content;
        public VerticalLayoutGroup QuestContent;
        public GameObject Pager;
        public GameObject StorySubTaskPrefab;

        public ToggleGroup SelectionGroup;

        private VOUserStoryTask _mainTask;

        public VOUserStoryTask MainTask
        {
            get
            {
                return _mainTask;
            }

            set
            {
                _mainTask = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // Old entries are destroyed before the rebuild so reassigning does not duplicate them.
            this.QuestContent.transform.DestroyChildren();

            this.Title.text = this.MainTask.TaskTemplate.Title;
            // A finished main task shows its "done" description instead of the normal one.
            this.UpdateTaskText(this.MainTask.TaskTemplate, this.MainTask.IsFinished);

            if (this.MainTask.Tasks != null)
            {
                StoryTaskViewModel focusVM = null;
                bool focusFound = false;
                foreach (var subTask in this.MainTask.Tasks)
                {
                    this.AddStoryTask(subTask);

                    // Only the first unfinished sub-task is considered; focusFound stops the
                    // search for later ones. The lookup sees only the entries added so far.
                    if (MainTask.Active && !focusFound && !subTask.IsFinished)
                    {
                        var currentTask = this.FindActiveTask(subTask);
                        focusFound = true;
                        focusVM = this.QuestContent.GetComponentsInChildren<StoryTaskViewModel>()
                                    .Where(e => e.StoryTask == currentTask)
                                    .FirstOrDefault();
                    }
                }

                if (focusVM != null)
                {
                    focusVM.Selection.isOn = true;
                    _FocusStoryTask(focusVM);
                }
            }
            else
            {
                // Without sub-tasks, the main task itself is the only entry.
                this.AddStoryTask(MainTask);
            }
        }

        /// <summary>
        /// Follows the first unfinished child at each level. For A with children A1 (finished) and
        /// A2 (unfinished, child A2a unfinished), it returns A2a. A task whose children are all
        /// finished is returned itself.
        /// </summary>
        private VOUserStoryTask FindActiveTask(VOUserStoryTask task)
        {
            if (task.Tasks != null)
            {
                foreach (var subTask in task.Tasks)
                {
                    if (!subTask.IsFinished)
                    {
                        return this.FindActiveTask(subTask);
                    }
                }
            }
            return task;
        }

        private void AddStoryTask(VOUserStoryTask subTask)
        {
            var go = Instantiate(this.StorySubTaskPrefab);
            go.transform.SetParent(this.QuestContent.transform, false);
            var storyTask = go.GetComponent<StoryTaskViewModel>();
            // The toggle group is set before the task so selection is exclusive among entries.
            storyTask.Selection.group = this.SelectionGroup;

            storyTask.StoryTask = subTask;
        }

        private void UpdateTaskText(IStoryTask task, bool done)
        {
            Content.text = done ? task.DescriptionDone : task.Description;
        }

        public void StoryTaskSelected(GameObject go)
        {
            // The clicked object must carry a Binder whose view model is a StoryTaskViewModel.
            var vm = go.GetComponent<Binder>().GetViewModel();
            StoryTaskViewModel storyVm = vm as StoryTaskViewModel;
            _FocusStoryTask(storyVm);
            storyVm.Selection.isOn = true;
        }

        private void _FocusStoryTask(StoryTaskViewModel vm)
        {
            float pos = 0f;
            // All StoryTaskViewModels under this object, in hierarchy order, set the index used
            // for the scroll share.
            var children = this.gameObject.GetComponentsInChildren<StoryTaskViewModel>().ToArray();

            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] == vm)
                {
                    // Position is the index share of the list, e.g. index 2 of 5 gives 0.5; focus
                    // is set as 1 - pos because a vertical scroll of 1 is the top. A single entry
                    // stays at the top.
                    pos = children.Length > 1 ? (float)i / ((float)(children.Length - 1)) : 0f;
                }
            }

            _SetScrollPosition(1f - pos);
        }

        private void _SetScrollPosition(float pos)
        {
            // Uses the first ScrollRect found. Without one, focusing only changes the selection.
            var scroll = this.gameObject.GetComponentInChildren<ScrollRect>();
            if (scroll != null)
            {
                scroll.verticalNormalizedPosition = pos;
            }
        }
    }
}
