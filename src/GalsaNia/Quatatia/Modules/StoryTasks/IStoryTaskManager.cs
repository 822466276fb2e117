/*
 * Queries story tasks: user and template lists, done and active checks by id, lookup by id, and
 * the epoch unlocks and rewards tied to a story task id.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
  public interface IStoryTaskManager
  {
    IEnumerable<VOUserStoryTask> GetUserStoryTasks();

    IEnumerable<VOStoryTask> GetStoryTasks();

    bool IsStoryTaskDone(string storyTaskId);

    bool IsStoryTaskActive(string storyTaskId);

    IStoryTask GetStoryTaskById(string storyTaskId);

    IEnumerable<IReward> GetEpochUnlocks(string storyTaskId);

    IEnumerable<IReward> GetEpochRewards(string storyTaskId);
  }
}
