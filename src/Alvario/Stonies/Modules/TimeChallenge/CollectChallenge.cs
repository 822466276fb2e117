/*
 * Runs a timed product-collection challenge whose progress is driven by Data.State (0, 1, 2, 3).
 * While the state is 0, it listens on the bus for harvests and product rewards and adds matching
 * amounts to Data.ProductsCollected. It then calls CheckRequirementChange, which grants reward
 * stages in order, each as a popup whose OK button grants and shows that stage's rewards. Clicking
 * the challenge button opens a progress popup in state 0 and an end popup in states 1 and 2.
 * Confirming the end popup sets state 3 and runs the reward command with an empty reward list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using Alvario.Stonies.Modules.TimeChallenge.ui;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Rewards;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class CollectChallenge : TimeChallenge<VOCollectChallengeTemplate, VOCollectChallenge>
	{
         public CollectChallenge(VOCollectChallengeTemplate template, VOCollectChallenge data) : base(template, data) 
		{
		}

        /// <summary>
        /// Repeated calls do nothing. Bus subscriptions are added only if the challenge is still in
        /// state 0 at init, and they are registered for cleanup.
        /// </summary>
        public override void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            
            if (Data.State==0) {
                AddSubscriptionForCleanup(_bus.Subscribe<MaterialSupplierHarvestedMessage>(OnMaterialSupplierHarvested));
                AddSubscriptionForCleanup(_bus.Subscribe<RewardGrantedMessage>(OnRewardGranted));
            }
            IsInitialized = true;
        }
		public override void StartChallenge()
		{
			// The news popup has no buttons and shows the current Data and Template.
			NotificationConfig notificationConfig = new NotificationConfig(typeof(CollectChallengeNewsNotification), new NotificationButton[0], new CollectChallengeNotificationData()
			{
				ChallengeData=Data,
				Template=Template
			});
			_bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		public override void UpdateTimeChallenge()
		{
			base.UpdateTimeChallenge();
			// After the base update, only state 1 moves on to 2. All other states are left
			// unchanged.
			if (Data.State==1) {
				Data.State=2;
			}
		}

		public override void OnTimeChallengeButtonClicked(VOTimeChallenge data)
		{
            // States 3 and above fall through the switch, so no popup is shown.
            switch (Data.State)
            {
                case 0:
					NotificationConfig notificationConfig = new NotificationConfig(typeof(CollectChallengeNotification), new NotificationButton[0], new CollectChallengeNotificationData()
					{
						ChallengeData = Data,
						Template = Template
					});
					_bus.Publish(new ShowPopupMessage(this, notificationConfig));
                    break;
				case 1:
				case 2:
					// Unlike the state-0 popup, this one has an OK button bound to
					// OnChallengeEndConfirmed.
					notificationConfig = new NotificationConfig(typeof(CollectChallengeEndNotification), 
                        new NotificationButton[]{new NotificationButton(Loca.Get("alert_button_ok"), OnChallengeEndConfirmed)}, 
                        new CollectChallengeNotificationData()
					{
						ChallengeData = Data,
						Template = Template
					});
					_bus.Publish(new ShowPopupMessage(this, notificationConfig));
					break;
			}
		}

		public override void CollectReward(INotification notification)
		{
            // Expects the popup built by ShowRewardNotification. If the notification is of another
            // type, the as-cast yields null and the member access throws.
            List<IReward> feedbackRewardsCollected = ((notification as CollectCollectChallengeNotification).GetData() as CollectChallengeNotificationData).RewardsToGrant;
			// The same list is granted first and then displayed.
			ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(feedbackRewardsCollected);
            ServiceLocator.Instance.GetService<IRewardManager>().ShowRewards(feedbackRewardsCollected);
		}

		public override bool TimeChallengeSuccessfully()
		{
            // This is true once the real time elapsed since TimeOfCreation uses up RemainingTime.
            // For example, with RemainingTime 60, created at 100 and now at 170, the result is 60
            // − 70 = −10, so true. TimeOfCreation must come from the same realtimeSinceStartup
            // clock.
            return Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation)<=0;
		}

		public void OnChallengeEndConfirmed(INotification notification)
		{
			// The state is set to 3 before the command runs.
			Data.State=3;
			CollectTimeChallengeRewardCommand collectTimeChallengeRewardCommand = new CollectTimeChallengeRewardCommand(new List<IReward>(), Template.Id);
			collectTimeChallengeRewardCommand.Execute();
		}

        private void OnMaterialSupplierHarvested(MaterialSupplierHarvestedMessage msg)
		{
			// Subscriptions outlive the state change, so harvests arriving after state 0 are
			// ignored here.
			if (Data.State!=0) {
                return;
			}
			bool somethingAdded=false;
			foreach (ProductChanged productChanged in msg.ChangedProducts)
			{
                // Only products already present as keys in ProductsCollected are counted. Other
                // harvested products are skipped.
                if (Data.ProductsCollected.ContainsKey(productChanged.ProductId)) {
					Data.ProductsCollected[productChanged.ProductId]+=productChanged.Amount;
					somethingAdded=true;
				}
			}
			// The stage check runs only when at least one tracked product changed.
			if (!somethingAdded)
			{
				return;
			}
			CheckRequirementChange();
		}

		private void OnRewardGranted(RewardGrantedMessage msg)
		{
			// This handler does not check Data.State. It reads product_id and amount from string
			// params, and int.Parse throws on a non-numeric amount.
			if (msg.Reward.Type==RewardType.Product && Data.ProductsCollected.ContainsKey(msg.Reward.Params["product_id"])) {
				Data.ProductsCollected[msg.Reward.Params["product_id"]]+=int.Parse(msg.Reward.Params["amount"]);
				CheckRequirementChange();
			}
			
		}

		/// <summary>
		/// Walks stages from the first ungranted one, granting them in order until one is unmet;
		/// several stages can be granted in one call, each with its own popup.
		/// </summary>
		public bool CheckRequirementChange()
		{
			// The return value is true when at least one stage was granted in this call.
			bool notificationAdded=false;
			for (int i = Data.StageRewardGranted;  i < Template.RewardStages.Count; i++)
			{
				List<VOUserProduct> requirements = Template.RewardStages[i].Requirements;
				bool acceptCollection=true;
				foreach (VOUserProduct requirement in requirements)
				{
                    // The indexer throws KeyNotFoundException if a requirement names a product
                    // that is not a key in ProductsCollected. For example, if 7 are collected
                    // against a count of 10, the stage is unmet.
                    if (Data.ProductsCollected[requirement.ProductId]<requirement.Count) {
						acceptCollection=false;
					}
				}
				if (acceptCollection)
				{
					notificationAdded=true;
					ShowRewardNotification(Template.RewardStages[i].Rewards);
                    // Set for each granted stage; an unmet stage stops the loop, so no later
                    // stage is granted past it.
                    Data.StageRewardGranted=i+1;
				}
				else
				{
					break;
				}
			}
            return notificationAdded;
		}

		/// <summary>
		/// The OK button calls CollectReward with this popup, which reads RewardsToGrant back out
		/// of the data.
		/// </summary>
		private void ShowRewardNotification(List<IReward> rewardsToGrant)
		{
			NotificationConfig notificationConfig = new NotificationConfig(typeof(CollectCollectChallengeNotification), new NotificationButton[]{
				new NotificationButton(Loca.Get("alert_button_ok"), CollectReward)
			}, new CollectChallengeNotificationData()
			{
				ChallengeData = Data,
				Template = Template,
                RewardsToGrant=rewardsToGrant
			});
			_bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}
	}
}
