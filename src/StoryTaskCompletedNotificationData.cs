/*
 * Data for StoryTaskCompletedNotification: the completed task passed to the constructor plus the
 * common notification fields. Of these, the popup reads only StoryTask.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.StoryTasks;

public class StoryTaskCompletedNotificationData : INotificationData
{
    public VOUserStoryTask StoryTask;

    public StoryTaskCompletedNotificationData(VOUserStoryTask storyTask)
    {
        this.StoryTask = storyTask;
    }

    #region INotificationData implementation

    public string Title { get; set; }
    public string Content { get; set; }

    public PopupPriority Priority { get; set; }

    public bool ShowInForeignPark { get; set; }

    #endregion
}
