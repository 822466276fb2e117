/*
 * Popup for an upgrade-building challenge's reward. It spawns one reward view per reward under
 * RewardRoot, records them in SpawnedRewards, and sets the speech bubble from a key built around
 * the challenge's template id. The views are destroyed only once the close animation finishes, so
 * they stay visible while the popup animates out. ProcessData has to run before
 * OnCloseAnimFinished, which iterates the list ProcessData creates.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class CollectUpgradeBuildingChallengeNotification : AbstractNotification<global::GameCore.UI.TimeChallenge.EasterChallenge.UpgradeBuildingChallengeNotificationData>
    {
        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;
        public Text TxtSpeechBubble;
        
        protected ICollection<RewardViewModel> SpawnedRewards;

        protected override void ProcessData(global::GameCore.UI.TimeChallenge.EasterChallenge.UpgradeBuildingChallengeNotificationData data)
        {
            base.ProcessData(data);
            VOTimeChallenge challenge = data.UpgradeBuildingChallenge;
            
            SpawnedRewards = new List<RewardViewModel>();
            // Unlike the produce variant, the root is not cleared here; cleanup happens on close
            // instead.
            foreach (IReward reward in data.Rewards)
            {
                RewardViewModel vm = Instantiate(RewardPrefab, RewardRoot, false);
                if (vm == null)
                {
                    continue;
                }
                vm.Reward = reward;
                SpawnedRewards.Add(vm);
            }
            
            // For a template id of 7, the key is timechallenge_7_reward_description.
            TxtSpeechBubble.text = Loca.Get("timechallenge_" + challenge.TemplateId +"_reward_description");
        }

        public override void OnCloseAnimFinished()
        {
            base.OnCloseAnimFinished();
            foreach (RewardViewModel reward in SpawnedRewards)
            {
                Destroy(reward.gameObject);
            }
            // Clearing after the destroy loop leaves no references to destroyed objects in the
            // list.
            SpawnedRewards.Clear();
        }
    }
}
