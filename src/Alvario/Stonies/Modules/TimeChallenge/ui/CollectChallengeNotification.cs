/*
 * Shows a collect challenge's popup: the title and description by template id, a preview of the
 * last stage's first reward, the tracked product's icon and count, and a fillbar of the stages
 * with buy buttons. A countdown run each physics step marks the challenge successful and closes
 * the popup when time runs out. A stage's buy button opens a confirmation. Once accepted, it runs
 * a purchase of the missing products, adds them to the collected count and asks the challenge to
 * grant any newly met stages.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using UniExtensions;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class CollectChallengeNotification : AbstractNotification<CollectChallengeNotificationData>
    {
        public Text TxtTitle;
        public Text TxtEventDescription;
        public Text TxtRemainingTime;
        public Image ImgProductProgressIcon;
        public Text TxtCurrentProductCount;
        public ChallengeFillbar Fillbar;
        public Transform PricePreviewRoot;
        public TimeChallengePricePreviewViewModel PricePreviewPrefab;

        public RewardViewModel RewardPrefab;

        protected override void ProcessData(CollectChallengeNotificationData data)
        {
            base.ProcessData(data);

            TxtTitle.text = Loca.Get("popup_" + data.Template.Id + "_title");
            TxtEventDescription.text = Loca.Get("popup_" + data.Template.Id + "_description");

            // The preview is spawned only when its root is empty, so reprocessing the data keeps
            // the first preview.
            if (PricePreviewRoot.childCount == 0)
            {
                var preview = Instantiate(PricePreviewPrefab, PricePreviewRoot, false);
                preview.Initialize(data.Template.RewardStages.Last().Rewards.First());
            }
            
            // The first requirement of the first stage names the one product the whole popup
            // tracks, and its key must exist in ProductsCollected.
            ImgProductProgressIcon.sprite = IconUtils.GetIcon("products/icon_" + data.Template.RewardStages.First().Requirements.First().ProductId);
            Fillbar.Initialize(data.Template.RewardStages, data.ChallengeData.ProductsCollected[data.Template.RewardStages.First().Requirements.First().ProductId], true);
            TxtCurrentProductCount.text = data.ChallengeData.ProductsCollected[data.Template.RewardStages.First().Requirements.First().ProductId].ToString();
        }

        void FixedUpdate()
        {
            // Uses the same remaining-time formula as the produce challenge's success check,
            // evaluated on the realtime clock.
            var remainingTime = Data.ChallengeData.RemainingTime - (Time.realtimeSinceStartup - Data.ChallengeData.TimeOfCreation);
            TxtRemainingTime.text = DateUtils.timeSpanString(remainingTime, false);

            if (remainingTime <= 0)
            {
                // Success is set on expiry, so the time limit ends the challenge as won, and the
                // popup closes itself.
                Data.ChallengeData.State = (int) TimeChallengeState.STATE_SUCCESS;
                Close();
            }
        }

        public void OnBuyStageButtonClicked(GameObject go)
        {
            IViewModel model = go.GetComponent<Binder>().GetViewModel();
            var stageViewModel = model as ProduceChallengeRewardViewModel;
            Debug.Log("buy stage button clicked: " + stageViewModel.StageReward.Stage);
        
            var data = GetData() as CollectChallengeNotificationData;
            var needed = stageViewModel.StageReward.Requirements.First();
            // The product template is looked up and stored on the requirement object itself before
            // the purchase is built.
            needed.ProductTemplate = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(needed.ProductId);

            var produced = data.ChallengeData.ProductsCollected[needed.ProductId];
            // Buys only the shortfall: a stage needing 30 with 12 collected asks for 18.
            var productCount = new ProductCount
            {
                Product = needed.ProductTemplate,
                Count = needed.Count - produced
            };
            var productCounts = new List<ProductCount>
            {
                productCount,
            };

            // Prepare command
            var commands = new ICommand[0];
            var parameter = new Dictionary<string, object>();
            parameter.Add("object_type", "timechallenge");
            parameter.Add("object_id", data.Template.Id);

            var request = new BuyMissingProductsCommand(productCounts, commands, parameter);
            // The popup closes before the confirmation is shown. The delegate uses the data
            // captured here, not the popup.
            Close();
            request.ShowConfirmationPopup(
                Loca.Get("collect_challenge_buy_stage_title"),
                Loca.Get("collect_challenge_buy_stage_content", "count", productCount.Count.ToString(), "product", productCount.Product.Translation),
                delegate
                {
                    var paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
                    paymentManager.ExecuteRequest(request);
                
                    // The collected count is raised by the bought amount right after the request
                    // is handed to the payment manager. CheckRequirementChange then grants any
                    // stage this reaches.
                    data.ChallengeData.ProductsCollected[needed.ProductId] += productCount.Count;
                    var challengeManager = ServiceLocator.Instance.GetService<ITimeChallengeManager>();
                    var challenge = challengeManager.GetChallenge(data.Template.Id) as CollectChallenge;
                    challenge.CheckRequirementChange();
                },
                "products/icon_" + productCount.Product.Id
            );
        }
    }
}
