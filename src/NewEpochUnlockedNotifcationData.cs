/*
 * Finds the tasks for the new-epoch popup: among the user's story tasks sorted by template Order,
 * the first that is active and unfinished, and the one just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.StoryTasks;

public class NewEpochUnlockedNotifcationData : INotificationData
{
	public IStoryTaskManager StoryTaskManager;
	
	private readonly IEnumerable<VOUserStoryTask> _epochTasks;

	public NewEpochUnlockedNotifcationData(IStoryTaskManager storyTaskManager) {
		this.StoryTaskManager = storyTaskManager;
		// OrderBy is deferred, so the returned tasks are sorted each time _epochTasks is
		// enumerated.
		this._epochTasks = this.StoryTaskManager.GetUserStoryTasks().OrderBy(e => e.TaskTemplate.Order);
		this.GetActiveStoryTask();
	}
	public VOUserStoryTask StoryTask ;

	public VOUserStoryTask StoryTaskPrevious ;

	/// <summary>
	/// With task orders 1 (finished) and 2 (active), StoryTask becomes task 2 and StoryTaskPrevious
	/// task 1. If the first task matches, StoryTaskPrevious is null, and if none match both fields
	/// stay null.
	/// </summary>
	public void GetActiveStoryTask() 
	{
		VOUserStoryTask _lastTask = null;
		foreach (var storyTask in this._epochTasks)
		{
			var task = storyTask;
			
			if (storyTask != null && !storyTask.IsFinished && storyTask.Active)
			{
				
				this.StoryTask = task;
				this.StoryTaskPrevious = _lastTask;
				break;
			}
			_lastTask = task;
		}
	}
	
	public String Title { get; set; }

	public String Content { get; set; }

	public PopupPriority Priority { get; set; }

	public Boolean ShowInForeignPark { get; set; }
}
