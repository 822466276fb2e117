/*
 * Runs a production time challenge. Starting it grants the template's start rewards and shows an
 * intro popup, and message subscriptions then track progress while the challenge is running. A
 * finished construction whose plan matches the first start reward's "construction_id" shows the
 * building-built rewards once. Finished production adds to the tracked product counts and shows a
 * reward popup for each stage whose requirements are met, in stage order. Stage popups grant their
 * rewards on confirm through CollectReward. Confirming the end popup marks the challenge collected
 * and runs the reward command with no rewards.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.EventBuildings.messages;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Modules.TimeChallenge.ui;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class ProduceChallenge : TimeChallenge<VOProduceChallengeTemplate, VOProduceChallenge>
    {
        /// <summary>
        /// Kept so that OnConstructionFinished can unsubscribe once the building reward is handled,
        /// while production tracking stays subscribed.
        /// </summary>
        private MessageSubscriptionToken _constructionFinishedSubscriptionToken;

        public ProduceChallenge(VOProduceChallengeTemplate template, VOProduceChallenge data) : base(template, data)
        {
        }

        /// <summary>
        /// Subscribes at most once per instance: the construction handler only while running with
        /// no building reward yet, and the production handler whenever running. A challenge
        /// restored in any other state gets no subscriptions.
        /// </summary>
        public override void Init()
        {
            if (IsInitialized) {
                return;
            }
            
            // If the building reward wasn't granted yet and the challenge hasn't ended, wait until user builds the right building
            if (Data.BuildingRewardGranted == 0 && Data.State == (int) TimeChallengeState.STATE_RUNNING)
            {
                _constructionFinishedSubscriptionToken = _bus.Subscribe<FinishedConstructionMessage>(OnConstructionFinished);
                AddSubscriptionForCleanup(_constructionFinishedSubscriptionToken);
            }

            // If the users hasn't collected his reward, wait until he produces the required products
            if (Data.State == (int) TimeChallengeState.STATE_RUNNING)
            {
                AddSubscriptionForCleanup(_bus.Subscribe<ProductionFinishedMessage>(OnProductionFinished));
            }
            
            IsInitialized = true;
        }

        public override void StartChallenge()
        {
            var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
            // The start rewards are granted here directly. OnConstructionFinished later reads the
            // first of them to find the building it watches for.
            rewardManager.GrantRewards(Template.StartRewards);

            // start challenge produce building popup
            var notificationConfig = new NotificationConfig(typeof(ProduceChallengeNewsNotification),
                new NotificationButton[0],
                new ProduceChallengeNotificationData{ ChallengeData = Data, Template = Template });

            _bus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        /// <summary>
        /// After the base update, a fail state is rewritten to success, so once updated the state
        /// never reads failed and running out of time counts as completion.
        /// </summary>
        public override void UpdateTimeChallenge()
        {
            base.UpdateTimeChallenge();
            if (Data.State == (int) TimeChallengeState.STATE_FAIL)
            {
                Data.State = (int) TimeChallengeState.STATE_SUCCESS;
            }
        }

        public override void OnTimeChallengeButtonClicked(VOTimeChallenge data)
        {
            switch (Data.State)
            {
                case (int) TimeChallengeState.STATE_RUNNING:
                    var notificationConfigPopup = new NotificationConfig(typeof(ProduceChallengeNotification),
                        new NotificationButton[0],
                        new ProduceChallengeNotificationData{ ChallengeData = Data, Template = Template });
                    _bus.Publish(new ShowPopupMessage(this, notificationConfigPopup));
                    break;

                // Success and fail share one end popup whose OK button calls
                // OnChallengeEndConfirmed.
                case (int) TimeChallengeState.STATE_SUCCESS:
                case (int) TimeChallengeState.STATE_FAIL:
                    var endChallengeNotification = new NotificationConfig(typeof(ProduceChallengeEndNotification),
                        new[] {
                            new NotificationButton(
                                Loca.Get("alert_button_ok"),
                                OnChallengeEndConfirmed)
                        },
                        new ProduceChallengeNotificationData{ ChallengeData = Data, Template = Template });
                    _bus.Publish(new ShowPopupMessage(this, endChallengeNotification));
                    break;
            }
        }
        
        /// <summary>
        /// The rewards travel in the popup data as RewardsToGrant, and CollectReward reads them
        /// back when the OK button is pressed. Nothing is granted before then.
        /// </summary>
        private void ShowRewardNotification(List<IReward> rewardsToGrant)
        {
            var collectNotificationConfig = new NotificationConfig(typeof(CollectProduceChallengeNotification),
                new[]
                {
                    new NotificationButton(
                        Loca.Get("alert_button_ok"),
                        CollectReward)
                },
                new ProduceChallengeNotificationData
                {
                    ChallengeData = Data, Template = Template, RewardsToGrant = rewardsToGrant
                });
            _bus.Publish(new ShowPopupMessage(this, collectNotificationConfig));
        }

        public override void CollectReward(INotification notification)
        {
            // Precondition: the notification is the collect popup made by ShowRewardNotification,
            // whose data carries the stage rewards.
            var collectNotification = notification as CollectProduceChallengeNotification;
            var data = collectNotification.GetData() as ProduceChallengeNotificationData;
            var rewards = data.RewardsToGrant;

            var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
            rewardManager.GrantRewards(rewards);

            // Show received rewards
            rewardManager.ShowRewards(rewards);
        }

        public void OnChallengeEndConfirmed(INotification notification)
        {
            // When the challenge is finished, no collect popup is shown! Start reward is collected silently
            // When the challenge failed, collect becomes meaningless so reward will be silently thrown away
            Data.State = (int)TimeChallengeState.STATE_COLLECTED;
            // The command gets an empty reward list, so it only transfers the template id. The
            // state was already set to collected just before this.
            var command = new CollectTimeChallengeRewardCommand(new List<IReward>(), Template.Id);
            command.Execute();
        }

        public override bool TimeChallengeSuccessfully()
        {
            // Returns true once the stored remaining time, minus the seconds elapsed since
            // TimeOfCreation on the realtime clock, reaches zero. Example: 600 remaining, created
            // at 100 and now at 700 gives 0.
            return Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation) <= 0;
        }
        
        #region RequirementChangeCheck

        /// <summary>
        /// Check whether requirement has changed and reward user
        /// </summary>
        /// <returns>true if a stage reward was granted</returns>
        public bool CheckRequirementChange()
        {
            bool rewardGranted = false;
            // Starts at the first ungranted stage and stops at the first unmet one, so stages are
            // granted strictly in order and several can be granted in one call. Example: with
            // stages needing 10, 20 and 40 of a product, 25 produced and none granted, two popups
            // are shown and StageRewardGranted is left at 2.
            for (int i = Data.StageRewardGranted; i<Template.RewardStages.Count; i++)
            {
                var required = Template.RewardStages[i].Requirements;
                bool findGrant = true;
                foreach (var requirement in required)
                {
                    // Each required product must already be a key in ProductsProduced, or the
                    // dictionary indexer throws.
                    if (Data.ProductsProduced[requirement.ProductId] < requirement.Count)
                    {
                        findGrant = false;
                    }
                }
                if (findGrant)
                {
                    rewardGranted = true;
                    ShowRewardNotification(Template.RewardStages[i].Rewards);
                    // The counter advances as soon as the popup is shown, before the user confirms
                    // it, so a later call never offers the same stage again.
                    Data.StageRewardGranted = i + 1;
                }
                else
                {
                    break;
                }
            }

            return rewardGranted;
        }
        #endregion

        #region messages

        private void OnProductionFinished(ProductionFinishedMessage msg)
        {
            // Ignore if challenge has finished
            if (Data.State != (int) TimeChallengeState.STATE_RUNNING)
            {
                return;
            }
            var anyChange = false;
            foreach (var product in msg.ChangedProducts)
            {
                // Only products that already have a key in ProductsProduced are counted and others
                // are ignored. If none matched, no stage check runs.
                if (Data.ProductsProduced.ContainsKey(product.ProductId))
                {
                    Data.ProductsProduced[product.ProductId] += product.Amount;
                    anyChange = true;
                }
            }

            if (!anyChange)
            {
                return;
            }

            // Runs the same stage check as CheckRequirementChange, without reporting whether a
            // stage was granted.
            for (int i = Data.StageRewardGranted; i<Template.RewardStages.Count; i++)
            {
                var required = Template.RewardStages[i].Requirements;
                bool findGrant = true;
                foreach (var requirement in required)
                {
                    if (Data.ProductsProduced[requirement.ProductId] < requirement.Count)
                    {
                        findGrant = false;
                    }
                }
                if (findGrant)
                {
                    ShowRewardNotification(Template.RewardStages[i].Rewards);
                    Data.StageRewardGranted = i + 1;
                }
                else
                {
                    break;
                }
            }
        }

        private void OnConstructionFinished(FinishedConstructionMessage msg)
        {
            // Ignore if challenge has finished
            if (Data.State != (int) TimeChallengeState.STATE_RUNNING)
            {
                return;
            }
            // Without start rewards there is no construction id to match, so construction is not
            // tracked.
            if (!Template.StartRewards.Any())
            {
                return;
            }
            // Check if finished entity is relevant and complete reward request
            if (msg.Entity.HasModule<GalsaNia.Quatatia.Park.BuildingDataProvider>())
            {
                var entity = msg.Entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>();
                // Matches the built entity's plan id against the first start reward's
                // "construction_id". The BuildingRewardGranted check limits the reward to one
                // building.
                if (entity.Template.construction_plan_id.Equals(Template.StartRewards.First().Params["construction_id"]) && Data.BuildingRewardGranted == 0)
                {
                    // The counter still advances when no building rewards are configured, so in
                    // that case construction tracking simply stops.
                    if (Template.BuildingBuiltRewards != null && Template.BuildingBuiltRewards.Count > 0)
                    {
                        ShowRewardNotification(Template.BuildingBuiltRewards);
                    }
                    // Uses the stored token so that only the construction subscription is removed.
                    _bus.Unsubscribe<FinishedConstructionMessage>(_constructionFinishedSubscriptionToken);
                    Data.BuildingRewardGranted++;
                }
            }
        }
        
        #endregion
    }
}
