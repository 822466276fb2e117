/*
 * Reports sessions, purchases, epoch level-ups and tutorial completion to the Tune SDK. The
 * constructor subscribes to bus messages, and InitializeSelf hooks the payment module's success
 * event. Login, triggered by UserDataReceivedMessage, initialises the SDK and sets _isInitialized.
 * Every tracking handler returns early until that flag is set, so events before login are dropped
 * rather than queued.
 */
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using TuneSDK;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Alvario.Stonies.Tracking
{
    public class TrackingManager : InitializableService
    {
        public override InitPriority Priority { get { return InitPriority.High; } }
        public override int PriorityNum { get { return 3; } }

        /// <summary>
        /// Set only by Login. It gates every tracking call, because the SDK is initialised there
        /// and nowhere else.
        /// </summary>
        bool _isInitialized = false;
        IUserManager _userManager;

        public TrackingManager(IMessageBus messageBus) : base(messageBus)
        {
            messageBus.Subscribe<UserDataReceivedMessage>(Login);
            messageBus.Subscribe<NewEpochReachedMessage>(OnReachedNewEpoch);
            messageBus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone);
        }

        private void OnPaymentSuccessfully(Product product)
        {
            // Purchases completed before the user data arrives are not reported.
            if (!_isInitialized)
                return;

            // Converts the store's decimal localized price to double for the SDK event, alongside
            // the product's ISO currency code.
            var purchaseEvent = new TuneEvent("purchase")
            {
                revenue = (double) product.metadata.localizedPrice,
                currencyCode = product.metadata.isoCurrencyCode
            };
            Tune.MeasureEvent(purchaseEvent);
        }

        private void OnReachedNewEpoch(NewEpochReachedMessage newEpochReachedMessage)
        {
            if (!_isInitialized)
                return;

            var levelAchievedEvent = new TuneEvent("level_achieved") {level = newEpochReachedMessage.EpochLevel};
            Tune.MeasureEvent(levelAchievedEvent);
        }

        private void OnStoryTaskDone(StoryTaskDoneMessage storyTaskDoneMessage)
        {
            if (!_isInitialized)
                return;

            // Only this one story task id counts as tutorial completion, and every other task is
            // ignored.
            if (storyTaskDoneMessage.Task.Id == "c_01_village_biface_biface")
            {
                Debug.Log("TUNE: TRACKING TUTORIAL COMPLETE");
                Tune.MeasureEvent("tutorial_complete");
            }
        }

        public void Login(UserDataReceivedMessage msg)
        {
            // Initialises the SDK on each UserDataReceivedMessage and then records a session.
            Tune.Init("YOUR_TUNE_ADVERTISER_ID", "YOUR_TUNE_CONVERSION_KEY");
            _isInitialized = true;
            // Prefers the user held by the user manager, which is available once InitializeSelf
            // has run. Otherwise it falls back to the message's own user data. If neither is
            // present, no user id is set.
            if (_userManager != null && _userManager.User != null)
                Tune.SetUserId(_userManager.User.PaymentId.ToString());
            else if (msg != null && msg.UserData != null)
                Tune.SetUserId(msg.UserData.PaymentId.ToString());
            Tune.MeasureSession();
        }

        protected override void InitializeSelf()
        {
            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
            // Removing the handler before adding it keeps exactly one subscription if
            // InitializeSelf runs more than once.
            ModuleManager.GetModule<IPaymentModule>().OnPaymentSuccessfully -= OnPaymentSuccessfully;
            ModuleManager.GetModule<IPaymentModule>().OnPaymentSuccessfully += OnPaymentSuccessfully;
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        public void OnApplicationPaused(bool pauseStatus)
        {
            // A resume (pauseStatus false) counts as a new session, but only after Login has
            // initialised the SDK.
            if (!pauseStatus && _isInitialized)
            {
                Tune.MeasureSession();
            }
        }
    }
}
