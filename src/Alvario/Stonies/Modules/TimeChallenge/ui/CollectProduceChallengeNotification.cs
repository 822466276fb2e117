/*
 * Popup that shows the rewards a produce challenge is granting. It clears the reward container and
 * instantiates one reward view per entry of RewardsToGrant. It then sets a speech bubble text
 * keyed by the challenge's template id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class CollectProduceChallengeNotification : AbstractNotification<ProduceChallengeNotificationData>
    {
        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;
        public Text TxtSpeechBubble;
        
        protected ICollection<RewardViewModel> SpawnedRewards;

        protected override void ProcessData(ProduceChallengeNotificationData data)
        {
            base.ProcessData(data);

            // Clearing first removes reward views left under the root by an earlier call, so only
            // the current rewards show.
            RewardRoot.DestroyChildren();
            SpawnedRewards = new List<RewardViewModel>();
            foreach (IReward reward in data.RewardsToGrant)
            {
                RewardViewModel vm = Instantiate(RewardPrefab, RewardRoot, false);
                // A null instance is skipped and is not tracked.
                if (vm == null)
                {
                    continue;
                }
                vm.Reward = reward;
                SpawnedRewards.Add(vm);
            }
            
            // For a template id of 7, the key is popup_reward_7.
            TxtSpeechBubble.text = Loca.Get("popup_reward_" + data.ChallengeData.TemplateId);
        }
    }
}
