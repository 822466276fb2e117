/*
 * Main popup of a produce challenge. It shows texts keyed by the template id, a price preview
 * built from the last reward stage, an optional reward for constructing the challenge building,
 * and progress toward the product the first stage requires. It works out which building makes that
 * product, either from a construction start reward or from the product's production conversion. It
 * then searches the current instance's entities for a finished building or a construction site of
 * it to decide which button to offer. FixedUpdate counts down the remaining time and closes the
 * popup at zero, while the button handlers focus the building, grant the construction start
 * reward, or buy a stage's missing products.
 */
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ProduceChallengeNotification : AbstractNotification<ProduceChallengeNotificationData>
    {

        public Text TxtTitle;
        public Text TxtEventDescription;
        public Text TxtRemainingTime;

        public Image ImgProductProgressIcon;
        public Text TxtCurrentProductCount;
        public Button BtnToBuilding;
        public Button BtnCreateBuilding;

        public ChallengeFillbar Fillbar;

        public Transform PricePreviewRoot;
        public TimeChallengePricePreviewViewModel PricePreviewPrefab;

        public GameObject BuildingBuiltReward;
        public Image ImgBuildingBuiltRequirement;
        public Transform BuildingBuiltRewardParent;
        public Transform BuildingBuiltCheckmark;
        public RewardViewModel RewardPrefab;
        
        private GalsaNia.Core.Game.Entities.GameEntity _building;

        protected override void ProcessData(ProduceChallengeNotificationData data)
        {
            base.ProcessData(data);
            TxtTitle.text = Loca.Get("popup_"+data.Template.Id + "_title");
            TxtEventDescription.text = Loca.Get("popup_"+data.Template.Id + "_description");

            // The preview and building-reward views are spawned only while the preview root is
            // empty, that is, on the first ProcessData of this instance; later calls keep the
            // views created then.
            if (PricePreviewRoot.childCount == 0)
            {
                //UI Errichtungspreis
                TimeChallengePricePreviewViewModel pricePreview = Instantiate(PricePreviewPrefab, PricePreviewRoot, false);
                // The preview shows the first reward of the last entry in RewardStages.
                pricePreview.Initialize(data.Template.RewardStages.Last().Rewards.First());

                //Gebäudebau-Reward
                if (data.Template.BuildingBuiltRewards != null && data.Template.BuildingBuiltRewards.Count > 0)
                {
                    BuildingBuiltReward.SetActive(true);
                    foreach (IReward reward in data.Template.BuildingBuiltRewards)
                    {
                        RewardViewModel vm = Instantiate(RewardPrefab, BuildingBuiltRewardParent, false);
                        vm.Reward = reward;
                        vm.SetBackgroundActive(false);
                        vm.ToggleInfoI(false);
                    }

                    // The requirement icon uses the construction_id parameter of the first start
                    // reward.
                    ImgBuildingBuiltRequirement.sprite = IconUtils.GetIcon("constructions/" + (string) data.Template.StartRewards.First().Params["construction_id"]);

                }
                else
                {
                    BuildingBuiltReward.SetActive(false);
                }
            }



            //Produktions-Challenge
            ImgProductProgressIcon.sprite = IconUtils.GetIcon("products/icon_" + data.Template.RewardStages.First().Requirements.First().ProductId);

            //Falls der Spieler das Gebäude noch nicht hat und die Challenge es freispielt, dann will man dem Spieler einen Vorschlag machen, wie er das Gebäude baut
            //Hier muss also das Baugerüst/Konstruktionsplan für den Spieler gefunden werden, wodurch er direkt auf das Badauftragsfenster des Bauplans gelangen sollen
            IProductionManager productionManager = ServiceLocator.Instance.GetService<IProductionManager>();
            IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            ConstructionFactory constructionFactory = factoryManager.GetFactory<ConstructionFactory>();

            VOConstructionPlan builtConstruction;
            VOBuildingTemplate buildingTemplate;

            // With a construction start reward, the plan comes from its construction_id and the
            // building from that plan. Otherwise the building is the one whose conversion produces
            // the first stage's required product, and the plan comes from that building.
            if (data.Template.StartRewards.FirstOrDefault(r => r.Type == RewardType.Construction) != null)
            {
                builtConstruction = constructionFactory.GetTemplate((string) data.Template.StartRewards.First(r=>r.Type == RewardType.Construction).Params["construction_id"]) as VOConstructionPlan;
                buildingTemplate = factoryManager.GetFactory<BuildingFactory>().GetTemplateByPlanID(builtConstruction.construction_plan_id) as VOBuildingTemplate;
            }
            else
            {
                IProductTemplate requiredProductTemplate = ServiceLocator.Instance.GetService<IProductManager>()
                    .GetTemplate(data.Template.RewardStages.First().Requirements.First().ProductId);
                
                IProductConversion convResult = productionManager.GetConversion(requiredProductTemplate);

                buildingTemplate = factoryManager.GetFactory<BuildingFactory>().GetTemplate(convResult.BuildingId) as VOBuildingTemplate;

                builtConstruction = constructionFactory.GetTemplate(buildingTemplate.construction_plan_id) as VOConstructionPlan;
            }
            
            // ReSharper disable once AssignNullToNotNullAttribute
            var buildings = (ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS))
                .Where(b => b.GetModule<BuildingDataProvider>().Template == buildingTemplate)
                .ToList();
            
            // ReSharper disable once AssignNullToNotNullAttribute
            var constructions = (ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONSTRUCTIONS))
                .Where(c => c.GetModule<ConstructionDataProvider>().Template.id == buildingTemplate.construction_plan_id);
           
            // Only the first matching construction site and the first matching finished building
            // are used.
            var constructionEntity = constructions.Count() > 0 ? constructions.ElementAt(0) : null;
            _building = buildings.Count > 0 ? buildings[0] : null;

            // With a finished building, the checkmark shows and BtnToBuilding is usable. With only
            // a construction site, BtnToBuilding shows but cannot be clicked. With neither, only
            // BtnCreateBuilding shows.
            BuildingBuiltCheckmark.gameObject.SetActive(_building != null);
            BtnToBuilding.interactable = _building != null;
            BtnToBuilding.gameObject.SetActive(_building != null || constructionEntity != null);
            BtnCreateBuilding.gameObject.SetActive(_building == null && constructionEntity == null);

            // Without start rewards there is nothing to grant, so the create button stays hidden
            // whatever the entity search found; CreateBuilding checks the same condition.
            if (!data.Template.StartRewards.Any())
            {
                BtnCreateBuilding.gameObject.SetActive(false);
            }

            // Progress is read from ProductsProduced under the first stage's first required
            // product id, the same product whose icon is shown above.
            Fillbar.Initialize(data.Template.RewardStages, data.ChallengeData.ProductsProduced[data.Template.RewardStages.First().Requirements.First().ProductId]);
            TxtCurrentProductCount.text = data.ChallengeData.ProductsProduced[data.Template.RewardStages.First().Requirements.First().ProductId].ToString();

        }

        void FixedUpdate()
        {
            // Remaining time is recomputed every fixed step from real time since startup:
            // RemainingTime 3600, created at 100 s and checked at 700 s, leaves 3000 s.
            float remainingTime = Data.ChallengeData.RemainingTime - (Time.realtimeSinceStartup - Data.ChallengeData.TimeOfCreation);
            TxtRemainingTime.text = DateUtils.timeSpanString(remainingTime, false);

            if (remainingTime <= 0f)
            {
                // At zero, the shared challenge data is marked successful before the popup closes.
                Data.ChallengeData.State = (int)TimeChallengeState.STATE_SUCCESS;
                Close();
            }
        }

        public void GoToBuilding()
        {
            if (_building == null)
            {
                return;
            }
            // Focus targets the center cell of the building found in ProcessData.
            _bus.Publish<FocusMessage>(new FocusMessage(_building.Spatial.CenterCell, this, true));
            Close();
        }

        public void CreateBuilding()
        {
            if (Data.Template.StartRewards == null || Data.Template.StartRewards.Count() == 0)
            {
                return;
            }
            GalsaNia.Quatatia.Modules.Rewards.IRewardManager rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
            // Only the first start reward is granted, as a pending reward, and then the popup
            // closes.
            rewardManager.GrantPendingReward(Data.Template.StartRewards.Cast<VOReward>().First());
            Close();
        }

        public void OnBuyStageButtonClicked(GameObject go)
        {
            // The clicked button's Binder supplies the stage view model; that stage's first
            // requirement is the product to buy.
            IViewModel viewModel = go.GetComponent<Binder>().GetViewModel();
            ProduceChallengeRewardViewModel vm = viewModel as ProduceChallengeRewardViewModel;
            Debug.Log("buy stage button clicked: " + vm.StageReward.Stage);

            ProduceChallengeNotificationData data = GetData() as ProduceChallengeNotificationData;
            
            //The product we need to buy
            VOUserProduct needed = vm.StageReward.Requirements.First();
            // The template is stored on the requirement so the product count and the confirmation
            // text can use it.
            needed.ProductTemplate = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(needed.ProductId);
            
            int currentCollected = data.ChallengeData.ProductsProduced[needed.ProductId];
            // Only the shortfall is bought: needing 50 with 30 produced gives a count of 20.
            ProductCount pc = new ProductCount(){Product = needed.ProductTemplate, Count = (needed.Count - currentCollected)};
            System.Collections.Generic.List<ProductCount> counts = new System.Collections.Generic.List<ProductCount>(){pc};

            GalsaNia.Quatatia.Modules.Commands.ICommand[] followCommands = {};
            System.Action productCompletedMethod = () =>
            {
                data.ChallengeData.ProductsProduced[needed.ProductId] += pc.Count; //this is the only difference to normal execute without complete

                // The live challenge is fetched by template id so it re-checks requirements
                // against the updated count; in the example, 30 plus 20 reaches the 50 needed.
                ITimeChallengeManager manager = ServiceLocator.Instance.GetService<ITimeChallengeManager>();
                ProduceChallenge challenge = manager.GetChallenge(data.Template.Id) as ProduceChallenge;
                challenge.CheckRequirementChange();
            };
            //it's nice to track what was bought
            var trackingInfoParam = new System.Collections.Generic.Dictionary<string, object>();
            // The purchase is tagged as a time challenge purchase together with the template id.
            trackingInfoParam.Add("object_type", "timechallenge");
            trackingInfoParam.Add("object_id", data.Template.Id);
            GalsaNia.Quatatia.Modules.Items.Products.Commands.BuyMissingProductsCommand command = new GalsaNia.Quatatia.Modules.Items.Products.Commands.BuyMissingProductsCommand(counts, followCommands, productCompletedMethod, trackingInfoParam);

            // The popup closes before the confirmation appears. The purchase runs only if the
            // player confirms, when the payment manager executes the command; the popup text is
            // filled with the missing count and the product's translated name.
            Close();
            command.ShowConfirmationPopup(Loca.Get("collect_challenge_buy_stage_title"), Loca.Get("collect_challenge_buy_stage_content", "count", pc.Count.ToString(), "product", pc.Product.Translation), notification => ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Payment.IPaymentManager>().ExecuteRequest(command), "products/icon_" + ((string)pc.Product.Id));
        }
    }
}
