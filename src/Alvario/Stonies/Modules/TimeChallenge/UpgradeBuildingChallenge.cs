/*
 * Runs one timed challenge tied to a single building named in its template. Starting it grants the
 * start rewards and shows a news popup. While Data.State is 0, a finished construction or upgrade
 * of that building whose current stage has a template entry opens a popup, and its OK button hands
 * those rewards to CollectReward. Init subscribes to the two building messages once, and the
 * challenge button picks its popup from Data.State. UpdateTimeChallenge moves state 1 to 2, and
 * confirming the end popup sets state 3 and sends a collect command.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.UI.TimeChallenge.EasterChallenge;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.EventBuildings.commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Modules.TimeChallenge.ui;
using Alvario.Stonies.UI.TimeChallenge;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class UpgradeBuildingChallenge : TimeChallenge<VOUpgradeBuildingChallengeTemplate, VOTimeChallenge>
    {
        public UpgradeBuildingChallenge(VOUpgradeBuildingChallengeTemplate template, VOTimeChallenge data)
            : base(template, data) {}

        public override void Init()
        {
            // Repeated Init calls return here, so the building messages are never subscribed twice
            // and one finished upgrade can't raise two reward popups.
            if (IsInitialized)
            {
                return;
            }

            AddSubscriptionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Modules.EventBuildings.messages.UpgradeFinishedMessage>(OnUpgradeFinished));
            AddSubscriptionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Modules.EventBuildings.messages.FinishedConstructionMessage>(OnConstructionFinished));
            IsInitialized = true;
        }

        public override void StartChallenge()
        {
            // Start rewards are granted at once, before and independent of the news popup.
            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(Template.StartRewards);

            // Keys are built from Template.Id: for Id "egg" this gives "popup_egg_title" and
            // "popup_news_egg_content".
            UpgradeBuildingChallengeNotificationData data = new UpgradeBuildingChallengeNotificationData {
                Title = Loca.Get("popup_" + Template.Id + "_title"),
                Content = Loca.Get("popup_news_" + Template.Id + "_content"),
                UpgradeBuildingChallengeTemplate = Template
            };

            // The only button has a null callback, so confirming the news popup runs nothing in
            // this class.
            NotificationConfig notification = new NotificationConfig(
                typeof(UpgradeBuildingChallengeNewsNotification),
                new[] {
                    new NotificationButton(
                        Loca.Get("alert_button_ok"),
                        null)
                },
                data);

                _bus.Publish<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this,notification));
        }

        public override void OnTimeChallengeButtonClicked(VOTimeChallenge data)
        {
			// The popup depends on Data.State, not on the data argument; a state other than 0, 1
			// or 2, such as 3 after the end is confirmed, shows nothing.
			switch (Data.State)
            {
                case 0:
                    NotificationConfig notification = new NotificationConfig(
                        typeof(UpgradeBuildingChallengeNotification),
                        new NotificationButton[0],
                        new UpgradeBuildingChallengeNotificationData {
                            UpgradeBuildingChallenge = Data,
                            UpgradeBuildingChallengeTemplate = Template
                        });
                    _bus.Publish<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this,notification));
                    break;

                // States 1 and 2 share the end popup, whose OK button calls
                // OnChallengeEndConfirmed.
                case 2:
                case 1:
                    notification = new NotificationConfig(
                        typeof(UpgradeBuildingChallengeEndNotification),
                        new[] {
                            new NotificationButton(
                                Loca.Get("alert_button_ok"),
                                OnChallengeEndConfirmed
                                )
                        },
                        new UpgradeBuildingChallengeNotificationData {
                            Title = Loca.Get("popup_" + Template.Id + "_title"),
                            Content = Loca.Get("popup_" + Template.Id + "_end_content"),
                            UpgradeBuildingChallenge = Data,
                            UpgradeBuildingChallengeTemplate = Template
                        });
                    _bus.Publish<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this,notification));
                    break;
            }
        }

        private void OnUpgradeFinished(GalsaNia.Quatatia.Modules.EventBuildings.messages.UpgradeFinishedMessage msg)
        {
            // This part runs in every state: a finished upgrade of the challenge building always
            // executes the next rewards command.
            if (msg.BuildingDataProvider != null && msg.BuildingDataProvider.Template.id.Value.Equals(Template.BuildingId))
            {
                GetEventBuildingNextRewardsCommand command = new GetEventBuildingNextRewardsCommand(msg.BuildingDataProvider);
                command.Execute();
            }

            // Reward popups are offered only while the state is 0.
            if (Data.State != 0)
            {
                return;
            }

            // Only an upgrade message that carries an Upgrade leads to a reward popup.
            if (msg.Upgrade != null)
            {
                ShowRewardNotification(msg.BuildingDataProvider);
            }
        }

        private void OnConstructionFinished(GalsaNia.Quatatia.Modules.EventBuildings.messages.FinishedConstructionMessage msg )
        {
            if (Data.State != 0)
            {
                return;
            }

            if (msg.Entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>() != null)
            {
                GalsaNia.Quatatia.Park.BuildingDataProvider building = msg.Entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>();
                ShowRewardNotification(building);
            }
        }

        private void ShowRewardNotification(GalsaNia.Quatatia.Park.BuildingDataProvider building)
        {
            if (building.Template.id.Equals(Template.BuildingId))
            {
                // The first entry whose UpgradeStage equals the building's current stage wins:
                // with entries for stages 2 and 4, a building at stage 3 gets no popup and one at
                // stage 4 gets the stage-4 rewards.
                VOUpgradeChallengeStageReward stageReward = Template.PossibleRewards.FirstOrDefault(sR => sR.UpgradeStage == building.UpgradeStage);
                if (stageReward == null)
                {
                    return;
                }
                // The OK button passes this notification to CollectReward, which reads the Rewards
                // set below.
                NotificationConfig notification = new NotificationConfig(
                        typeof(CollectUpgradeBuildingChallengeNotification),
                        new[] {
                            new NotificationButton(
                                Loca.Get("alert_button_ok"),
                                CollectReward
                                )
                        },
                        new UpgradeBuildingChallengeNotificationData {
                            UpgradeBuildingChallenge = Data,
                            UpgradeBuildingChallengeTemplate = Template,
                            Rewards = stageReward.Rewards
                        });
                _bus.Publish<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this,notification));
            }
        }



        public override void CollectReward(INotification notification)
        {
            // Only a CollectUpgradeBuildingChallengeNotification is handled; any other
            // notification is ignored.
            CollectUpgradeBuildingChallengeNotification notificationObject = notification as CollectUpgradeBuildingChallengeNotification;
            if(notificationObject != null){
				List<IReward> rewards = ((UpgradeBuildingChallengeNotificationData)notification.GetData()).Rewards;
				if (rewards == null)
				{
					return;
				}
                ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(rewards);
                ServiceLocator.Instance.GetService<IRewardManager>().ShowRewards(rewards, null, false);
            }
        }

        public void OnChallengeEndConfirmed( INotification notification)
        {
            // State 3 matches no case in OnTimeChallengeButtonClicked and is not 0, so while it
            // stays 3 no popup of this challenge appears again.
            Data.State = 3;
            CollectTimeChallengeRewardCommand recCommand = new CollectTimeChallengeRewardCommand(new List<IReward>(),Template.Id);
            recCommand.Execute();
        }

        public override void UpdateTimeChallenge()
        {
            base.UpdateTimeChallenge();
            // The base update runs first; a state 1 it leaves is moved on to 2, and both states
            // open the same end popup.
            if(Data.State == 1){
                Data.State = 2;
            }
        }

        public override bool TimeChallengeSuccessfully()
        {
            // Elapsed seconds since TimeOfCreation are taken from RemainingTime: with
            // RemainingTime 60, TimeOfCreation 100 and a clock of 170, the result is -10, so it
            // returns true; at 130 it is 30 and returns false.
            float result = Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation);
            return result <= 0;
        }
	}
}
