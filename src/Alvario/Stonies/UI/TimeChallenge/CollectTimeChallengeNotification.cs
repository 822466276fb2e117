/*
 * Shows a popup for collecting a time challenge. ProcessData resolves the challenge's template
 * through the time-challenge manager, spawns a reward view for each template reward, and sets the
 * speech bubble from a key built on the template id. If no template is found, the popup closes at
 * once and spawns nothing.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Stonies.Modules.TimeChallenge;

namespace Alvario.Stonies.UI.TimeChallenge
{
	public class CollectTimeChallengeNotification : AbstractNotification<TimeChallengeNotificationData>
	{
		public RewardViewModel RewardPrefab;
		public RectTransform RewardRoot;

		public Text TxtSpeechBubble;

		protected ICollection<RewardViewModel> SpawnedRewards;





		protected override void ProcessData(TimeChallengeNotificationData data)
		{
			base.ProcessData(data);

			VOTimeChallenge achievement = data.Data;
			VOTimeChallengeTemplate template = ServiceLocator.Instance.GetService<ITimeChallengeManager>().GetTemplate(achievement.TemplateId);
			if (template == null)
			{
				Close();
				return;
			}

			SpawnedRewards = new List<RewardViewModel>();

			foreach (IReward reward in template.Rewards)
			{
				RewardViewModel vm = Instantiate(RewardPrefab, RewardRoot, false);

				if (vm == null)
				{
					continue;
				}

				vm.Reward = reward;

				SpawnedRewards.Add(vm);
			}

			TxtSpeechBubble.text = Loca.Get("timechallenge_" + data.Data.TemplateId);
		}

		public override void OnCloseAnimFinished()
		{
			base.OnCloseAnimFinished();
			// ProcessData closes before SpawnedRewards is assigned when the template is missing,
			// so the list may still be null here.
			if (SpawnedRewards == null)
			{
				return;
			}
			foreach (RewardViewModel vm in SpawnedRewards)
			{
				UnityEngine.Object.Destroy(vm.gameObject);
			}
			SpawnedRewards.Clear();
		}
	}
}
