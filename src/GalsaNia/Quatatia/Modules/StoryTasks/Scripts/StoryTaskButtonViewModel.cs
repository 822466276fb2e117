/*
 * Button showing a story task's template icon, with a check mark once the task is finished.
 * Setting StoryTask redraws it. A click sends OnStoryTaskButtonClicked with the task up the
 * hierarchy, where any ancestor component with that method can handle it.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
    using UnityEngine;
    using UnityEngine.UI;
    using Button = UnityEngine.UI.Button;

    public class StoryTaskButtonViewModel : ViewModelBehavior
    {
        public Image Image;
        public Image IconCheck;
        VOUserStoryTask _storyTask;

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
            if (this.Image != null)
            {
                this.Image.sprite = IconUtils.GetIcon(this.StoryTask.TaskTemplate.Icon);
            }

            // IconCheck is used without a null check, so it must be assigned.
            IconCheck.gameObject.SetActive(StoryTask.IsFinished);
        }

        public void OnClick()
        {
            // Unity calls this method on every component of this object and of its ancestors that
            // defines it.
            SendMessageUpwards("OnStoryTaskButtonClicked", _storyTask);
        }
    }
}
