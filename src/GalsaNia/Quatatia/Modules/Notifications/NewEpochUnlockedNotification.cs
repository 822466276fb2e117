/*
 * Popup for a newly reached story task. ProcessData fills title, icon and description from the
 * active task's template and asks StoryTaskManager for that task's unlocks and the previous task's
 * rewards. Init plays a sound and rebuilds one row of RewardViewModel instances for each list.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;

using System.Linq;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	using System.Collections;
	using System.Collections.Generic;

	using global::GalsaNia.Quatatia.Modules.Sound;
	using global::GalsaNia.Quatatia.Modules.StoryTasks;

	using UnityEngine;
	using UnityEngine.UI;

	public class NewEpochUnlockedNotification : AbstractNotification<NewEpochUnlockedNotifcationData>
	{
		public Text Title;
		public Image Image;
		public Text Description;
		public Text UnlockablesDescription;
		public IEnumerable<IReward> EpochRewards;
		public IEnumerable<IReward> EpochUnlocks;
		public HorizontalLayoutGroup StroyTaskUnlockables;
		public HorizontalLayoutGroup StoryTaskRewards;

		public RewardViewModel StoryTaskRewardPrefab;

		public NewEpochUnlockedNotification()
		{
		}

		/// <summary>
		/// Each view field is optional and skipped when unassigned; without a StoryTaskManager both
		/// reward lists keep whatever values they held before.
		/// </summary>
		protected override void ProcessData(NewEpochUnlockedNotifcationData data)
		{
			if (this.Title != null)
			{
				this.Title.text = data.StoryTask.TaskTemplate.Title;
			}

			if (this.Image != null)
			{
				this.Image.sprite = IconUtils.GetIcon(data.StoryTask.TaskTemplate.Icon);
			}
			if (this.Description != null)
			{
				this.Description.text = data.StoryTask.TaskTemplate.Description;
			}

			if (data.StoryTaskManager != null)
			{
				// Unlocks are looked up by the active task, rewards by StoryTaskPrevious, the task
				// ordered just before it.
				this.EpochUnlocks = data.StoryTaskManager.GetEpochUnlocks(data.StoryTask.StoryTaskId);
				this.EpochRewards = data.StoryTaskManager.GetEpochRewards(data.StoryTaskPrevious.StoryTaskId);
			}
		}

		protected override void Init()
		{
			base.Init();

			var soundManager = _serviceLocator.GetService<ISoundManager>();
			soundManager.PlaySound("epoche", null, false);

			this.Refresh();
		}

		private void Refresh()
		{
			this.RefrashUnlocks();
			this.RefeshRewards();
		}

		private void RefrashUnlocks()
		{
			// Old entries are destroyed first so a repeated Refresh replaces the row instead of
			// adding to it.
			this.StroyTaskUnlockables.transform.DestroyChildren();

			// A null EpochUnlocks is treated as an empty list.
			foreach (var rew in this.EpochUnlocks ?? Enumerable.Empty<IReward>())
			{
				var uiReward = Instantiate(this.StoryTaskRewardPrefab);
				uiReward.transform.SetParent(this.StroyTaskUnlockables.transform, false);
				uiReward.Reward = rew;
			}

			// The caption is shown only when there is at least one unlock; an empty or null list
			// hides it.
			if (this.EpochUnlocks == null || !this.EpochUnlocks.Any())
			{
				this.UnlockablesDescription.gameObject.SetActiveWithCheck(false);
			}
			else
			{
				this.UnlockablesDescription.gameObject.SetActiveWithCheck(true);
			}
		}

		private void RefeshRewards()
		{
			// Cleared for the same reason as the unlocks row.
			this.StoryTaskRewards.transform.DestroyChildren();

			// A null EpochRewards, as when data had no StoryTaskManager, is treated as an empty list.
			foreach (var reward in this.EpochRewards ?? Enumerable.Empty<IReward>())
			{
				var uiReward = Instantiate(this.StoryTaskRewardPrefab);
				uiReward.transform.SetParent(this.StoryTaskRewards.transform, false);
				uiReward.Reward = reward;
			}
		}
	}
}
