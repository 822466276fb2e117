/*
 * Base behaviour for a time challenge: it holds the template and the persisted data, moves the
 * data's state from RUNNING to FAIL or SUCCESS as time passes, and drops message-bus subscriptions
 * on teardown. Subclasses override Init, StartChallenge, TimeChallengeSuccessfully and the click
 * and reward hooks. Tokens they register through AddSubscriptionForCleanup are unsubscribed in
 * DeInit.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class BaseTimeChallenge : ITimeChallenge
    {
        public bool IsInitialized { get; set; }

        public VOTimeChallengeTemplate Template { get; set; }
        public VOTimeChallenge Data { get; set; }

        private List<MessageSubscriptionToken> _subscriptionTokens;
        protected IMessageBus _bus;

        public BaseTimeChallenge(VOTimeChallengeTemplate template, VOTimeChallenge data)
        {
            Template = template;
            Data = data;
            // The countdown runs from construction: RemainingTime counts as the time left at this
            // moment, whatever TimeOfCreation held before.
            Data.TimeOfCreation = Time.realtimeSinceStartup;
            _subscriptionTokens = new List<MessageSubscriptionToken>();
            IsInitialized = false;

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        }

        public virtual void UpdateTimeChallenge()
        {
            // FAIL and SUCCESS have no case, so once either is reached, later updates leave the
            // state unchanged.
            switch (Data.State)
            {
                case TimeChallengeState.STATE_RUNNING:
                    // Example: RemainingTime 600, created at realtime 100, now 750, gives 600 -
                    // 650 = -50, so the state becomes FAIL. A result of exactly 0 is not a failure
                    // yet.
                    var remainingTime = Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation);

                    if (remainingTime < 0)
                    {
                        Data.State = TimeChallengeState.STATE_FAIL;
                    }
                    else
                    {
                        // Success is checked only while time remains; the base check returns
                        // false, so a challenge that doesn't override it can only keep running or
                        // fail.
                        Data.State = TimeChallengeSuccessfully()
                            ? TimeChallengeState.STATE_SUCCESS
                            : TimeChallengeState.STATE_RUNNING;
                    }
                    break;
                case TimeChallengeState.STATE_COLLECTED:
                    break;
            }
        }

        public virtual void Init()
        {
        }

        public virtual void DeInit()
        {
            _subscriptionTokens.ForEach(token => { _bus.Unsubscribe(token); });
        }

        public virtual void OnTimeChallengeButtonClicked(VOTimeChallenge data)
        {
        }

        public virtual void CollectReward(INotification notification)
        {
        }

        public virtual bool TimeChallengeSuccessfully()
        {
            return false;
        }

        public virtual void StartChallenge()
        {
            
        }
        
        protected void AddSubscriptionForCleanup(MessageSubscriptionToken token)
        {
            _subscriptionTokens.Add(token);
        }
    }
}
