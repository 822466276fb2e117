/*
 * Executed as a command, it grants the given rewards through the reward manager and adds the
 * challenge template id under "template_id" to the data the base command sends. ProduceChallenge
 * runs it with an empty list, so the command can record a collection without granting anything.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class CollectTimeChallengeRewardCommand : AbstractCommand
    {
        private string _timeChallengeTemplateId;
        private List<IReward> _rewards;
        
        public CollectTimeChallengeRewardCommand(List<IReward> rewards, string timeChallengeTemplateId)
        {
            _rewards = rewards;
            _timeChallengeTemplateId = timeChallengeTemplateId;
        }
        
        public override string CommandName => "grantTimeChallengeRewards";

        protected override void ExecuteCommand()
        {
            var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
            rewardManager.GrantRewards(_rewards);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("template_id", _timeChallengeTemplateId);
        }
    }
}
