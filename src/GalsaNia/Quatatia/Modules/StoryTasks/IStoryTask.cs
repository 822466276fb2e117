/*
 * Read-only story task definition: id, type, icon, params, nested subtasks, rewards, popup and
 * window flags, display order, and title, description and done-description texts.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
   public interface IStoryTask
   {
      string Id { get; }
      string Type { get; }
      string Icon { get; }
      Dictionary<string, string> Params { get; }
      IEnumerable<IStoryTask> SubTasks { get; }
      VOReward[] Rewards { get; }
      bool ShowPopup { get; }
      bool ShowWindow { get; }
      int Order { get; }
      string Title { get; }
      string Description { get; }
      string DescriptionDone { get; }
   }
}
