/*
 * Holds a settable list of story task templates; the constructor leaves it null.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer
{
    using System.Collections.Generic;

    public class GetStoryTasksResponse
    {
        public GetStoryTasksResponse()
        {
        }

        public List<VOStoryTask> Templates { get; set; }
    }
}
