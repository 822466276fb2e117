/*
 * Drives a time challenge that is won by reaching a target epoch, read as the user's EvoLevel
 * compared against the template's Epoch. A click while running shows a progress popup built from
 * GetProgress, GetEpochsReached and GetStartEpoch. A click after success shows a collect popup
 * whose button calls CollectReward. Collecting executes the reward command, marks the state
 * collected, calls UpdateTimeChallenge and plays a fly-to-warehouse effect for each product
 * reward. The progress figures come from the story task list of the story task manager fetched in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.UI.TimeChallenge;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class EpochChallenge : TimeChallenge<VOEpochChallengeTemplate, VOTimeChallenge>
    {
        private readonly IStoryTaskManager _storyTasksManager;

        public EpochChallenge(VOEpochChallengeTemplate template, VOTimeChallenge data) : base(template, data)
        {
            _storyTasksManager = ServiceLocator.Instance.GetService<IStoryTaskManager>();
        }

        /// <summary>
        /// Only the running and success states show a popup, and clicks in any other state do
        /// nothing. The data argument is not read; the stored Data decides which popup is shown.
        /// </summary>
        public override void OnTimeChallengeButtonClicked(VOTimeChallenge data)
        {
            switch (Data.State)
            {
                case (int) TimeChallengeState.STATE_RUNNING:
                    var notificationConfigPopup = new NotificationConfig(typeof(EpochTimeChallengeNotification),
                        new[]
                        {
                            new NotificationButton(Loca.Get("alert_button_ok"))
                        },
                        new TimeChallengeNotificationData {
                            Data = Data,
                            Progress = GetProgress(),
                            EpochsReached = GetEpochsReached(),
                            StartEpoch = GetStartEpoch()
                        });
                    _bus.Publish(new ShowPopupMessage(this, notificationConfigPopup));
                    break;

                case (int)TimeChallengeState.STATE_SUCCESS:
                    var collectNotificationConfig = new NotificationConfig(typeof(CollectTimeChallengeNotification),
                        new[]
                        {
                            new NotificationButton(
                                Loca.Get("alert_button_ok"),
                                CollectReward)
                        },
                        new TimeChallengeNotificationData {
                            Data = Data
                        });
                    _bus.Publish(new ShowPopupMessage(this, collectNotificationConfig));
                    break;
            }
        }

        public override void CollectReward(INotification notification)
        {
            var timeChallengeNotification = notification as CollectTimeChallengeNotification;
            // Only a collect popup triggers collection; any other notification type leaves the
            // state and rewards untouched.
            if (timeChallengeNotification != null)
            {
                var command = new CollectTimeChallengeRewardCommand(Template.Rewards, Template.Id);
                command.Execute();
                    
                // The state is set after the command runs and before UpdateTimeChallenge, so
                // UpdateTimeChallenge already sees the collected state.
                Data.State = (int)TimeChallengeState.STATE_COLLECTED;

                UpdateTimeChallenge();

                var productManager = ServiceLocator.Instance.GetService<IProductManager>();

                foreach (var reward in Template.Rewards)
                {
                    var rewardType = reward.Type;
                    if (rewardType == RewardType.Product) {
                        // Each product reward flies its product sprite from the origin toward the
                        // warehouse drop target. Its params must hold "product_id" and a parseable
                        // integer "amount", or the indexer or Int32.Parse throws.
                        CollectEffect effect = new CollectEffect(
                            ProductUtils.GetProductImageSprite(
                                productManager.GetTemplate(reward.Params["product_id"])), 
                            Vector3.zero,
                            WarehouseWidget.STATIC_DROP_TARGET.transform.position,
                            Int32.Parse(reward.Params["amount"]));

                        _bus.Publish(new EffectMessage(this, effect));
                    }
                }
            }
        }

        public override bool TimeChallengeSuccessfully()
        {
            return ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>().User.EvoLevel >= Template.Epoch;
        }

        /// <summary>
        /// Returns the finished share of tasks in one story task entry: the entry at index
        /// startEpoch, or the next one once any epoch is reached. Example: Epoch 5 gives a start
        /// epoch of 3 and a startEpoch of 2. At EvoLevel 4 one epoch is reached, so entry 3 is
        /// read, and 2 finished out of 4 tasks gives 0.5.
        /// </summary>
        private float GetProgress()
        {
            var startEpoch = GetStartEpoch() - 1;
            var epochReached = GetEpochsReached();

            var userStoryMissions = new List<VOUserStoryTask>(_storyTasksManager.GetUserStoryTasks());
            var filteredMissions = new List<VOUserStoryTask>();

            if (epochReached > 0)
            {
                filteredMissions.Add(userStoryMissions[(startEpoch + 1)]);
            }
            else
            {
                filteredMissions.Add(userStoryMissions[(startEpoch)]);
            }

            int count = 0;
            float finishedMissionCount = 0;
            foreach (var missionUpdate in filteredMissions)
            {
                foreach (var mission in missionUpdate.Tasks)
                {
                    count++;
                    if (mission.IsFinished)
                    {
                        finishedMissionCount++;
                    }
                }
            }

            return finishedMissionCount/count;
        }

        /// <summary>
        /// Counts the epochs gained past the start epoch, clamped at zero. Example: Epoch 5 and
        /// EvoLevel 2 give 2 - 3, which becomes 0.
        /// </summary>
        protected int GetEpochsReached()
        {
            var epoch = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>().User.EvoLevel - GetStartEpoch();
            return epoch < 0 ? 0 : epoch;
        }

        /// <summary>
        /// The challenge counts from two epochs before the target, so an Epoch of 5 starts at 3.
        /// </summary>
        protected int GetStartEpoch()
        {
            return Template.Epoch - 2;
        }
    }
}
