/*
 * Wraps two remote calls of the User service. Each public method creates a message, lets the call
 * prepare it and queues it. Results come back through each call object's own completion and error
 * events, which callers subscribe to, as TutorialManager does for getTutorialRewards. Nothing here
 * tracks whether a request is still pending.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialService : BaseService
    {
        public UpJsonCall<string> registerTutorialUser;
        public UpJsonCall<List<VOTutorialReward>> getTutorialRewards;


        public TutorialService(IRemoteServices remoting) : base(remoting, "User")
        {
            registerTutorialUser = new UpJsonCall<string>(this, "registerTutorialUser");
            getTutorialRewards = new UpJsonCall<List<VOTutorialReward>>(this, "getTutorialRewards");
        }

        public void RegisterTutorialUser()
        {
            var webMsg = RemoteServices.CreateMessage();
            registerTutorialUser.PrepareMessage(webMsg);
            RemoteServices.QueueMessage(registerTutorialUser, webMsg);
        }

        public void GetTutorialRewards()
        {
            var webMsg = RemoteServices.CreateMessage();
            getTutorialRewards.PrepareMessage(webMsg);
            RemoteServices.QueueMessage(getTutorialRewards, webMsg);
        }
    }
}
