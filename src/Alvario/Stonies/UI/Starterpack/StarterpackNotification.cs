/*
 * Shows a starter-pack offer popup. ProcessData fills the price button, the description and a
 * value-of speech bubble. It also spawns a reward view for each reward in the payment item, plus
 * one premium-currency view when the item grants coins. Spawned views are tracked in
 * SpawnedRewards so OnCloseAnimFinished can destroy them. While the package has a remaining time,
 * FixedUpdate counts it down on the label and closes the popup when it runs out. The buy button
 * hands the popup to the data's OnClicked callback and then closes it.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Stonies.Payment;

namespace Alvario.Stonies.UI.Starterpack
{
    public class StarterpackNotification : AbstractNotification<StarterpackNotificationData>
    {
        public Text TxtSpeechBubble;
        public GameObject GoSpeechBubble;
        public Text TxtDescription;
        public Text TxtRemainingTime;
        public Text TxtBuyButton;


        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;

        public RectTransform GrpTimeDisplay;


        protected ICollection<RewardViewModel> SpawnedRewards;



        protected override void ProcessData(StarterpackNotificationData data)
        {
            IUserManager userManager = ServiceLocator.Instance.GetService<IUserManager>();

            string localizedPrice = data.LocalizedPriceString;
            string description =  Loca.Get("popup_text_offer_description");

            TxtBuyButton.text = localizedPrice;

            // Recreated on each ProcessData; OnCloseAnimFinished destroys and clears whatever is
            // added here.
            SpawnedRewards = new List<RewardViewModel>();

            foreach (var reward in data.PaymentItem.Rewards)
            {
                RewardViewModel vm = Instantiate( RewardPrefab, RewardRoot,false);

                // Views that fail to instantiate are skipped, so SpawnedRewards holds only real
                // objects for later destruction.
                if (vm == null)
                {
                    continue;
                }

                vm.Reward = reward;

                SpawnedRewards.Add(vm);
            }

            if (data.PaymentItem.Coins > 0)
            {
                RewardViewModel vm = Instantiate( RewardPrefab, RewardRoot,false);

                // Coins are not part of Rewards, so they become a synthetic premium reward whose
                // amount param is the coin count as text.
                vm.Reward = new VOReward()
                {
                    Type =  RewardType.Premium,
                    Params = new Dictionary<string, string>
                    {
                        {"amount",  data.PaymentItem.Coins.ToString()}
                    }
                };

                SpawnedRewards.Add(vm);
            }

            // With no RemainingTime the countdown group is hidden and FixedUpdate returns early.
            GrpTimeDisplay.gameObject.SetActive(data.PaymentPackage.RemainingTime != null);

            // Takes one cent off the whole-number PriceOf, so a PriceOf of 20 shows as about 19.99
            // followed by the currency symbol.
            float price = data.PriceOf - 0.01f;

            TxtSpeechBubble.text = Loca.Get("popup_value_of").Replace("{0}", price + data.CurrencySymbol);

            TxtDescription.text = description;
        }

        public override void OnCloseAnimFinished()
        {
            base.OnCloseAnimFinished();
            foreach (RewardViewModel vm in SpawnedRewards)
            {
                UnityEngine.Object.Destroy(vm.gameObject);
            }
            SpawnedRewards.Clear();
        }

        void FixedUpdate()
        {
            if (Data.PaymentPackage.RemainingTime==null)
            {
                return;
            }

            // Time left is the configured duration minus the real seconds since the package was
            // created. For example, 3600 with creation at 100 s and now 700 s leaves 3000.
            float RemainingStarterpackTime = Data.PaymentPackage.RemainingTime.Value - (Time.realtimeSinceStartup-Data.PaymentPackage.TimeOfCreation);

            TxtRemainingTime.text = DateUtils.timeSpanString(RemainingStarterpackTime);
            if (RemainingStarterpackTime <= 0)
            {
                Close();
            }
        }

        public void OnButtonClicked()
        {
            // The callback runs first, so it gets the popup before Close starts.
            Data.OnClicked(this);
            Close();
        }
    }

    /// <summary>
    /// Carries what the popup reads: PriceOf and CurrencySymbol for the value bubble,
    /// LocalizedPriceString for the button, PaymentItem for rewards and coins, and PaymentPackage
    /// for the timer.
    /// </summary>
    public class StarterpackNotificationData : INotificationData
    {
        public string Title
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public PopupPriority Priority
        {
            get;
            set;
        }

        public bool ShowInForeignPark
        {
            get;
            set;
        }

        public int PriceOf
        {
            get;
            set;
        }

        public string CurrencySymbol
        {
            get;
            set;
        }

        public VOPaymentPackage PaymentPackage
        {
            get; set;
        }

        public VOPaymentConfig PaymentItem
        {
            get;
            set;
        }

        public Action<INotification> OnClicked
        {
            get;
            set;
        }

        public string LocalizedPriceString
        {
            get;
            set;
        }
    }
}
