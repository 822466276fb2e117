/*
 * Shows one active story task as a HUD entry with title, progress text and icon. The entry
 * refreshes whenever the task's evaluator raises OnTaskProgress. Assigning StoryTask moves that
 * subscription from the old task to the new one. When a different task is assigned, the entry
 * opens through the animator's "IsOpen" flag. A coroutine then closes it again after 10 seconds.
 * ToggleStoryTask flips the open state by hand, and OpenLink hands the action to the evaluator.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using System.Collections;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Tasks;
    using UnityEngine;
    using UnityEngine.UI;

    public class ActiveStoryTaskViewModel : ViewModelBehavior
    {
        public Text Description;
        public Text ProgressText;
        public Image Icon;
        public Animator Animator;
        public GameObject StorySubTaskPrefab;
        public LayoutGroup SubTaskContainer;

        private VOUserStoryTask _storyTask;
        private Coroutine _hideDelayed;

        public VOUserStoryTask StoryTask
        {
            get
            {
                return _storyTask;
            }

            set
            {
                // The handler is removed from the previous task so its progress no longer
                // refreshes this view.
                if (_storyTask != null)
                {
                    _storyTask.TaskEvaluator.OnTaskProgress -= OnTaskProgress;
                }

                // True when the same task is assigned again. The handler is removed and added once
                // more, leaving a single subscription, and the entry is not reopened.
                bool updated = _storyTask == value;

                _storyTask = value;
                if (_storyTask != null)
                {
                    _storyTask.TaskEvaluator.OnTaskProgress += OnTaskProgress;
                    Refresh();

                    if (this.Animator != null && !updated)
                    {
                        this.IsOpen = true;
                    }
                }
            }
        }

        private bool IsOpen
        {
            get
            {
                // An inactive or disabled animator reads as closed.
                return this.Animator.isActiveAndEnabled ? this.Animator.GetBool("IsOpen") : false;
            }

            set
            {
                this.Animator.SetBool("IsOpen", value);
                // Coroutines can only be started while the object is active, so the timer is
                // skipped otherwise, though the animator flag is still set.
                if (isActiveAndEnabled)
                {
                    if (value)
                    {
                        _StartHideDelayed();
                    }
                    else if (_hideDelayed != null)
                    {
                        StopCoroutine(_hideDelayed);
                    }
                }
            }
        }

        protected override void Init()
        {
            base.Init();
            // A task assigned before Init starts the auto-hide timer now.
            if (this.StoryTask != null)
            {
                _StartHideDelayed();
            }
        }


        private void Refresh()
        {
            if (this.Description != null)
            {
                this.Description.text = this.StoryTask.TaskTemplate.Title;
            }

            if (this.ProgressText != null)
            {
                // Composite tasks show no progress text.
                this.ProgressText.text = this.StoryTask.TaskTemplate.Type == "composite" ? string.Empty : this.StoryTask.TaskEvaluator.ProgressText;
            }

            if (this.Icon != null)
            {
                // The evaluator's icon provider wins over the template's icon name.
                if (StoryTask.TaskEvaluator.IconProvider != null)
                {
                    this.Icon.sprite = StoryTask.TaskEvaluator.IconProvider.GetIcon();
                }
                else
                {
                    this.Icon.sprite = IconUtils.GetIcon(this.StoryTask.TaskTemplate.Icon);
                }
            }
        }

        private void _StartHideDelayed()
        {
            // Stops any pending timer, so only one runs and the 10 second count starts over.
            if (_hideDelayed != null)
            {
                StopCoroutine(_hideDelayed);
            }
            _hideDelayed = StartCoroutine(_HideTextDelayed(10f));
        }

        private void OnTaskProgress(object sender, TaskEventArgs e)
        {
            Refresh();
        }

        private void OnDestroy()
        {
            // Detaches from the evaluator so it keeps no handler pointing at the destroyed view.
            this.StoryTask.TaskEvaluator.OnTaskProgress -= OnTaskProgress;
        }

        public void ToggleStoryTask()
        {
            if (this.Animator != null)
            {
                this.IsOpen = !this.IsOpen;
            }
        }

        public void OpenLink()
        {
            this.StoryTask.TaskEvaluator.DoAction();
        }

        private IEnumerator _HideTextDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Cleared before closing, so the IsOpen setter finds no coroutine to stop and the next
            // open starts a fresh one.
            _hideDelayed = null;
            // Unity's overloaded comparison makes this false once the component has been destroyed
            // during the wait.
            if (this != null && this.Animator != null)
            {
                this.IsOpen = false;
            }
        }
    }
}
