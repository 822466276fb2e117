/*
 * Reward popup for a collect challenge. It replaces any earlier reward views with one view per
 * reward in the data and sets the speech bubble text from the challenge's template id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Modules.TimeChallenge;
using UnityEngine;
using UnityEngine.UI;
using UniExtensions;
using Object = UnityEngine.Object;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class CollectCollectChallengeNotification : AbstractNotification<CollectChallengeNotificationData>
    {
        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;
        protected ICollection<RewardViewModel> SpawnedRewards;
        public Text TxtSpeechBubble;

        protected override void ProcessData(CollectChallengeNotificationData data)
        {
            base.ProcessData(data);

            // Old children are destroyed first so that reprocessing shows only the current
            // rewards.
            foreach (var child in RewardRoot.Children())
            {
                Object.Destroy(child.gameObject);
            }

            SpawnedRewards = new List<RewardViewModel>();
            foreach (var reward in data.RewardsToGrant)
            {
                var viewModel = Instantiate(RewardPrefab, RewardRoot, false);
                // A null instance is skipped, which leaves that reward out of SpawnedRewards.
                if (viewModel == null)
                {
                    continue;
                }

                viewModel.Reward = reward;
                SpawnedRewards.Add(viewModel);
            }

            // The text key is built from the saved challenge's TemplateId, not from the template
            // object.
            TxtSpeechBubble.text = Loca.Get("popup_reward_" + data.ChallengeData.TemplateId);
        }
    }
}
