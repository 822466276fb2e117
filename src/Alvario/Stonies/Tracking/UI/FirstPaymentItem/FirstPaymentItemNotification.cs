/*
 * Fills the first-payment popup from the payment item's first reward, which must be a decoration
 * or a pet. The reward's id, taken from its params, selects a template from the matching factory.
 * That template's possible rewards are spawned as reward views, and its localized name fills the
 * banner and description. OnCloseAnimFinished destroys the spawned views, so ProcessData must have
 * created the list first.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Tracking.UI.FirstPaymentItem
{
    public class FirstPaymentItemNotification : AbstractNotification<FirstPaymentItemNotificationData>
    {
        public Image ImgIcon;

        public RewardViewModel RewardPrefab;
        public RectTransform RewardRoot;

        public Text TextDescription;
        public Text BannerText;

        protected ICollection<RewardViewModel> SpawnedRewards;

        protected override void ProcessData(FirstPaymentItemNotificationData data)
        {
            base.ProcessData(data);
            
            // Only the first reward of the payment item is used here and below. An empty Rewards
            // collection makes this indexing throw.
            ImgIcon.sprite = data.PaymentItem.Rewards[0].IconSprite;

            SpawnedRewards = new List<RewardViewModel>();

            var factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();

            var rewards = new List<VOReward>();

            string id;
            // The reward type decides which params key holds the id and which factory supplies the
            // template whose PossibleRewards are shown.
            switch (data.PaymentItem.Rewards[0].Type)
            {
                case RewardType.Decoration:
                    id = data.PaymentItem.Rewards[0].Params["decoration_id"];

                    var decorationTemplate = factoryManager.GetFactory<DecorationFactory>().Templates.GetTemplate(id);

                    rewards.AddRange(decorationTemplate.PossibleRewards);
                    break;
                case RewardType.Pets:
                    id = data.PaymentItem.Rewards[0].Params["pets_id"];

                    var petTemplate = factoryManager.GetFactory<PetsFactory>().Templates.GetTemplate(id);

                    rewards.AddRange(petTemplate.PossibleRewards);
                    break;
                default:
                    // Any other reward type throws before any text or rewards are set.
                    throw new ArgumentOutOfRangeException();
            }

            // The name key is the id with "_name" appended. Its localized text replaces "{0}" in
            // the description and is also used as the banner.
            TextDescription.text = Loca.Get("popup_text_firstpayment_description").Replace("{0}", Loca.Get(id + "_name"));
            BannerText.text = Loca.Get(id + "_name");

            foreach (var reward in rewards)
            {
                var viewModel = Instantiate(RewardPrefab, RewardRoot, false);
                if (viewModel == null) continue;
                viewModel.Reward = reward;
                SpawnedRewards.Add(viewModel);
            }
        }

        public override void OnCloseAnimFinished()
        {
            base.OnCloseAnimFinished();

            // Runs after the close animation, so the rewards stay visible while the popup animates
            // out.
            foreach (var spawnedReward in SpawnedRewards)
            {
                Destroy(spawnedReward.gameObject);
            }
            SpawnedRewards.Clear();
        }
    }
}
