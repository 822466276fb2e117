/*
 * Web service wrapper for time challenges with two JSON calls: one returns the template list and
 * one collects rewards with an int result. Each public method creates a message, lets the call
 * prepare it and queues it. Results reach whoever subscribed to the call's OnComplete, such as
 * TimeChallengeManager for the templates.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimeChallengeService : BaseService
    {
        public UpJsonCall<List<VOTimeChallengeTemplate>> GetTimeChallengeTemplatesCall;

        public UpJsonCall<int> CollectRewardCall;

        public TimeChallengeService(IRemoteServices remoting, string name)
            : base(remoting, "Timechallenge")
        {
            GetTimeChallengeTemplatesCall = new UpJsonCall<List<VOTimeChallengeTemplate>>(this,
                "getTimechallengeTemplates");
            CollectRewardCall = new UpJsonCall<int>(this, "collectRewards");
        }

        public void GetTimeChallenges()
        {
            WebMessage message = RemoteServices.CreateMessage();
            GetTimeChallengeTemplatesCall.PrepareMessage(message);
            RemoteServices.QueueMessage(GetTimeChallengeTemplatesCall, message);
        }

        public void CollectReward()
        {
            WebMessage message = RemoteServices.CreateMessage();
            CollectRewardCall.PrepareMessage(message);
            RemoteServices.QueueMessage(CollectRewardCall, message);
        }
    }
}
