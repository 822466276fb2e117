/*
 * Fills a popup for a prime day offer with its price, discount, countdown and the rewards for the
 * player's current EvoLevel. ProcessData builds the view and spawns reward views. FixedUpdate
 * counts down and closes the popup at zero. Buy passes the template to the prime day manager and
 * closes. OnCloseAnimFinished destroys the spawned rewards, so ProcessData must have run first to
 * create the SpawnedRewards list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.User;
using Quatatia.Alvario.PrimeDay;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.GameCore.UI.PrimeDayOffers
{
    public class PrimeDayOfferNotification : AbstractNotification<PrimeDayOfferNotificationData>
    {
        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;

        public Text TxtDiscount;
        public Text TxtPrice;
        public Text TxtOriginalPrice;
        public Text TxtTime;

        protected ICollection<RewardViewModel> SpawnedRewards;

        /// <summary>
        /// Infinity until ProcessData sets it, so FixedUpdate cannot close a popup that has no data
        /// yet.
        /// </summary>
        private float _remainingTime = float.PositiveInfinity;

        protected override void ProcessData(PrimeDayOfferNotificationData data)
        {
            base.ProcessData(data);

            SpawnedRewards = new List<RewardViewModel>();

            TxtPrice.text = data.Template.Price.ToString();
            // Rounds the price ratio to two decimals before turning it into a percentage. Price 75
            // against 100 gives 0.75, so the label reads "25%". Price 2 against 3 gives 0.67, so
            // it reads "33%". An OriginalPrice of zero makes the decimal division throw.
            TxtDiscount.text = (int)((1 - Math.Round((decimal)data.Template.Price / (decimal)data.Template.OriginalPrice, 2) )* 100) + "%";
            TxtOriginalPrice.text = data.Template.OriginalPrice.ToString();
            _remainingTime = (float)(data.Template.EndTimeStamp - DateTime.UtcNow).TotalSeconds;

            var currentLevel = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;
            // Both bounds of each level bracket are inclusive, and the first matching bracket
            // wins.
            var rewardsCollection = data.Template.EvolevelRewards.FirstOrDefault(r => currentLevel >= r.MinEvolevel && currentLevel <= r.MaxEvolevel);

            if (rewardsCollection != null)
            {
                foreach (var reward in rewardsCollection.Rewards)
                {
                    var viewModel = Instantiate(RewardPrefab, RewardRoot, false);
                    if (viewModel == null) continue;
                    viewModel.Reward = reward;
                    SpawnedRewards.Add(viewModel);
                }
            }
            else
            {
                // With no bracket for the player's level, nothing is spawned and the popup closes
                // at once.
                Close();
            }
        }

        public void Buy()
        {
            ServiceLocator.Instance.GetService<IPrimeDayManager>().BuyOffer(Data.Template);
            Close();
        }

        private void FixedUpdate()
        {
            // The decrement happens before the check, so an offer that has already ended calls
            // Close on the first fixed step, and again on every later step while the value stays
            // at or below zero.
            _remainingTime -= Time.fixedDeltaTime;
            TxtTime.text = DateUtils.timeSpanString(_remainingTime, false);

            if (_remainingTime <= 0)
            {
                Close();
            }
        }

        /// <summary>
        /// Runs only after the close animation, so the rewards stay visible while the popup
        /// animates out.
        /// </summary>
        public override void OnCloseAnimFinished()
        {
            base.OnCloseAnimFinished();

            foreach (var spawnedReward in SpawnedRewards)
            {
                Destroy(spawnedReward.gameObject);
            }
            SpawnedRewards.Clear();
        }
    }
}
