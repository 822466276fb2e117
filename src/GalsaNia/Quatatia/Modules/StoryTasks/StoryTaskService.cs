/*
 * Wraps the remote call for story task templates: GetStoryTasks builds a message, lets the
 * getStoryTasks call prepare it, and queues it. The result arrives through that call's OnComplete
 * and OnError events.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;

namespace GalsaNia.Quatatia.Modules.StoryTasks {
    public class StoryTaskService : BaseService {

        public UpJsonCall<GetStoryTasksResponse> getStoryTasks;

        public StoryTaskService (IRemoteServices remoting) : base (remoting, "storyTasks") {

            getStoryTasks = new UpJsonCall<GetStoryTasksResponse> (this, "getStoryTasks");
        }

        public void GetStoryTasks () {

            WebMessage message = RemoteServices.CreateMessage ();

            getStoryTasks.PrepareMessage (message);

            RemoteServices.QueueMessage (getStoryTasks, message);
        }
    }
}
