/*
 * Runs a time challenge whose only effect is a gift. Starting it grants the template's start
 * rewards at once and publishes a popup that lists them. Confirming that popup marks the challenge
 * successful and executes a reward-collection command. After the base update runs, any challenge
 * still in the running state is switched straight to success.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Loca = GalsaNia.Quatatia.Services.Loca;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimedGiftChallenge : TimeChallenge<VOTimeChallengeTemplate, VOTimeChallenge>
    {

        public TimedGiftChallenge(VOTimeChallengeTemplate template, VOTimeChallenge data) : base(template, data)
        {
            
        }

        /// <summary>
        /// Only sets the initialized flag; a repeated call returns early.
        /// </summary>
        public override void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            
            IsInitialized = true;
        }


        public override void StartChallenge()
        {
            ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Rewards.IRewardManager>().GrantRewards(Template.StartRewards);
            NotificationConfig config = new NotificationConfig(typeof(TimedGiftChallengeInfoNotification),
                new NotificationButton(Loca.Get("alert_button_ok"), OnChallengeEndConfirmed),
                new TimedGiftChallengeInfoNotificationData
                {
                    Title = Loca.Get("popup_timed_gift_event_title"),
                    Content = Loca.Get("popup_timed_gift_event_content"),
                    TimedGiftChallenge = this
                });
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(
                new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, config));

        }

        public override void UpdateTimeChallenge()
        {
            base.UpdateTimeChallenge();
            // The state is read after the base update, so whatever the base class sets is seen
            // first.
            if (Data.State == (int)TimeChallengeState.STATE_RUNNING)
            {
                Data.State = (int)TimeChallengeState.STATE_SUCCESS;
            }
        }

        public override bool TimeChallengeSuccessfully()
        {
            // Elapsed real time since creation is subtracted from the stored remaining time:
            // RemainingTime 60, created at 100 s and checked at 170 s gives -10, which counts as
            // success.
            return Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation) <= 0f;
        }
        
        /// <summary>
        /// Called both by the popup button registered in StartChallenge and by the notification's
        /// OnPopupConfirmed. The null default lets it serve as the button callback and also be
        /// called directly.
        /// </summary>
        public void OnChallengeEndConfirmed(INotification not = null)
        {
            Data.State = (int) TimeChallengeState.STATE_SUCCESS;
            // The command gets an empty reward list because StartChallenge already granted the
            // start rewards; only the template id identifies the challenge.
            CollectTimeChallengeRewardCommand request = new CollectTimeChallengeRewardCommand(new List<GalsaNia.Quatatia.Modules.Rewards.IReward>(), Template.Id);
            request.Execute();
        }
    }
}
