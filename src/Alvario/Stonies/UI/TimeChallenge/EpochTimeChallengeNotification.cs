/*
 * Shows a popup for an epoch time challenge. It spawns reward views from the challenge template,
 * sets the speech bubble, and feeds the challenge's progress, epochs reached and start epoch into
 * ProgressView. A template that is missing or is not an epoch template closes the popup before
 * anything is spawned. FixedUpdate counts down the challenge's remaining time and closes the popup
 * when it reaches zero.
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
	public class EpochTimeChallengeNotification : AbstractNotification<TimeChallengeNotificationData>
	{
		public RewardViewModel RewardPrefab;
		public RectTransform RewardRoot;
		public TimeChallengeProgressView ProgressView;

		public Text TxtSpeechBubble;

		public Text TxtRemainingTime;


		protected ICollection<RewardViewModel> SpawnedRewards;


		protected override void ProcessData(TimeChallengeNotificationData data)
		{
			base.ProcessData(data);

			VOTimeChallenge achievement = data.Data;
			VOTimeChallengeTemplate template = ServiceLocator.Instance.GetService<ITimeChallengeManager>().GetTemplate(achievement.TemplateId);
			// The as-cast yields null both for a missing template and for a template of another
			// kind, so one check covers both cases.
			VOEpochChallengeTemplate epochChallengeTemplate = template as VOEpochChallengeTemplate;
			if (epochChallengeTemplate == null)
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

			ProgressView.Initialize(data.Progress, data.EpochsReached, data.StartEpoch);
		}

		public override void OnCloseAnimFinished()
		{
			base.OnCloseAnimFinished();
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

		void FixedUpdate()
		{
			// Elapsed real seconds since TimeOfCreation are subtracted from RemainingTime;
			// realtimeSinceStartup is not affected by Unity's time scale.
			float remainingTime = Data.Data.RemainingTime - (Time.realtimeSinceStartup - Data.Data.TimeOfCreation);

			TxtRemainingTime.text = DateUtils.timeSpanString(remainingTime);
			if (remainingTime <= 0)
			{
				Close();
			}
		}
	}
}
