/*
 * Grants rewards by kind: lists and bundles are split into single rewards, and placeable kinds
 * (Decoration, Pets, Building, ExtraEmployee, Construction) are parked in the user's pending
 * rewards and announced with an AddPendingRewardMessage carrying GrantPendingReward. Every other
 * kind is passed to the handler registered for its type. A pending reward is redeemed through a
 * yes/no popup that stores it in a single slot; then a placement input mode or a direct grant runs
 * a command and publishes OnSubmitPendingRewardMessage, which removes it from the pending list.
 * Multiplier templates arrive from the product service once InitializeSelf has hooked its
 * completion event. ShowRewards only plays collect effects and grants nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.Modules.Pets.commands;
using GalsaNia.Quatatia.Modules.Rewards.Commands;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Scripts;
using GalsaNia.Quatatia.Modules.Rewards.TimeSkip;
using GalsaNia.Core.Game.Input;
using Alvario.Stonies.Modules.PendingRewards;
using Alvario.Stonies.UI;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardManager : InitializableService, IRewardManager
    {
        private readonly IMessageBus _messageBus;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Null until the product response arrives; while null, GrantReward makes no multiplier
        /// offer and RewardHasActiveMultiplier returns false.
        /// </summary>
        private List<VORewardMulitplier> _rewardMultipliers;
        /// <summary>
        /// Single slot for the reward between popup confirmation and placement; a second
        /// GrantPendingReward overwrites it, and every submit or decline path clears it.
        /// </summary>
        private PendingRewardGrant _pendingRewardGrant;
        private readonly ProductService _productService;
        /// <summary>
        /// Created on the first AddRewardHandler call.
        /// </summary>
        private Dictionary<RewardType, RewardHandler> _rewardHandler;

        public RewardManager(ProductService productService, IMessageBus messageBus) : base(messageBus)
        {
            _messageBus = messageBus;
            // Resolved once here, so the user manager must already be registered with the service
            // locator when this service is built.
            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
            _productService = productService;
            // A placed or confirmed pending reward leaves the user's pending rewards: the first equal one, as a button
            // stacks equal rewards and hands over its first.
            _messageBus.Subscribe<OnSubmitPendingRewardMessage>(m => _userManager.User.PendingRewards.Remove(
                _userManager.User.PendingRewards.FirstOrDefault(r => r.Type == m.Reward.Type && r.Params.SequenceEqual(m.Reward.Params))));
        }

        public void GrantRewards(IEnumerable<VOReward> rewards)
        {
            if (rewards == null)
            {
                return;
            }
            foreach (VOReward reward in rewards)
            {
                GrantReward(reward);
            }
        }

        /// <summary>
        /// The first handler registered for a type wins; later registrations for the same type are
        /// ignored without notice.
        /// </summary>
        public void AddRewardHandler(RewardType type, RewardHandler handler)
        {
            if (_rewardHandler == null)
            {
                _rewardHandler = new Dictionary<RewardType, RewardHandler>();
            }
            if (!_rewardHandler.ContainsKey(type))
            {
                _rewardHandler.Add(type, handler);
            }
        }

        public void GrantRewards(IEnumerable<IReward> rewards)
        {
            if (rewards == null)
            {
                return;
            }
            foreach (IReward reward in rewards)
            {
                GrantReward(reward);
            }
        }

        public void GrantReward(VOReward reward)
        {
            // An active multiplier only offers a paid boost through a confirmation popup; granting
            // continues below whether or not the offer is accepted.
            if (reward.Params.ContainsKey("multiplier_id") && _rewardMultipliers != null)
            {
                VORewardMulitplier multiplier = _rewardMultipliers.FirstOrDefault(m => m.Id.Equals(reward.Params["multiplier_id"]));
                if (multiplier != null)
                {
                    // End of the multiplier window is StartDate plus Duration in StartDate's own
                    // units, e.g. a start of 1000 and a duration of 500 give an end of 1500.
                    EpochTime duration = new EpochTime(multiplier.StartDate.ToLong() + multiplier.Duration);
                    // Active means the start is reached, the end is not, and the user's EvoLevel
                    // lies within MinEvolevel..MaxEvolevel inclusive; with the window above, a
                    // time of 1200 qualifies and 1600 does not.
                    if(multiplier.StartDate.GetRemainingSeconds() <= 0 && duration.GetRemainingSeconds() > 0 && _userManager.User.EvoLevel >= multiplier.MinEvolevel && _userManager.User.EvoLevel <= multiplier.MaxEvolevel)
                    {
                        // A reward without "amount" counts as one; an amount of 5 with Factor 3
                        // fills the popup text with 5 and 15.
                        int baseAmount = reward.Params.ContainsKey("amount") ? int.Parse(reward.Params["amount"]) : 1;

                        MultiplyRewardRequest request = new MultiplyRewardRequest(reward, multiplier);
                        request.ShowConfirmationPopup(Loca.Get("multiply_reward_popup_title"), Loca.Get("multiply_reward_popup_content", "baseAmount", baseAmount.ToString(), "multipliedAmount", (baseAmount * multiplier.Factor).ToString(), "factor", multiplier.Factor.ToString(), "rewardName", reward.NameTranslation), (INotification notification) =>
                        {
                            // Accepting runs the multiply request through the payment manager.
                            ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(request);
                        }, "products/" + reward.IconSprite.name, null, true);
                    }
                }
            }

            // These kinds need placement or confirmation, so they are stored instead of handed to
            // a handler; the published message carries GrantPendingReward as the callback that
            // redeems them later.
            if(reward.Type == RewardType.Decoration || reward.Type == RewardType.Pets
               ||reward.Type == RewardType.Building || reward.Type == RewardType.ExtraEmployee
               ||reward.Type == RewardType.Construction )
            {
                _userManager.User.PendingRewards.Add(reward);
                _messageBus.Publish(new AddPendingRewardMessage(this, reward, GrantPendingReward));
                return;
            }

            // Handlers receive only the Params dictionary; RewardGrantedMessage is published only
            // after a handler ran, so an unhandled type just logs a warning.
            if (_rewardHandler.ContainsKey(reward.Type))
            {
                _rewardHandler[reward.Type].Invoke(reward.Params);
                _messageBus.Publish(new RewardGrantedMessage(this, reward));
            }
            else
            {
                Logger.Log("no rewardHandler registered for rewardtype " + reward.Type, LogLevel.Warning);
            }
        }

        public void GrantReward(VORewardBundle bundle)
        {
            // Each contained reward goes through the full single-reward path, including pending
            // parking and multiplier offers.
            foreach (VOReward reward in bundle.Rewards)
            {
                GrantReward(reward);
            }
        }

        public void GrantReward(IReward reward)
        {
            if (reward == null)
            {
                return;
            }
            // Anything that is not a VOReward is treated as a bundle.
            VOReward rewardTemplate = reward as VOReward;
            if (rewardTemplate != null)
            {
                GrantReward(rewardTemplate);
            }
            else
            {
                GrantReward(reward as VORewardBundle);
            }
        }

        public void GrantPendingReward(VOReward reward)
        {
            // The reward is stored before the popup is shown, because the yes button's callback
            // reads it back from this slot.
            _pendingRewardGrant = new PendingRewardGrant();
            _pendingRewardGrant.Reward = reward;
            // "No" has no callback, so the slot keeps the reward until the next GrantPendingReward
            // replaces it.
            NotificationConfig config = new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_no"), null),
                    new NotificationButton(Loca.Get("alert_button_yes"), OnSubmitPendingReward)
                },
                new StandardNotificationData()
                {
                    Content = Loca.Get("popup_pending_reward_description"),
                    Title = Loca.Get("popup_pending_reward_title")
                });
            _messageBus.Publish(new ShowPopupMessage(this, config));
        }

        public void ShowRewards(List<IReward> templateRewards, GameEntity entity = null, bool showEffectImmediately = false)
        {
            // Start point when no entity is given; with an entity, the cell's Y is negated as
            // world Z before conversion to a position in the "UI - Infos/Pins" canvas.
            Vector3 spawnPos = new Vector3(0.5f, 0f, 0.5f);
            if (entity != null)
            {
                spawnPos = WorldGUIUtils.World2UIPosition(new Vector3(entity.Spatial.Cell.X, 0f, -entity.Spatial.Cell.Y), "UI - Infos/Pins");
            }
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();
            // Every shown reward needs an "amount" param that parses as int; types other than the
            // four cases below are skipped without an effect.
            foreach (IReward reward in templateRewards)
            {
                switch (reward.Type)
                {
                    case RewardType.Energy:
                        CollectEffect effect = new CollectEffect(Resources.Load<Sprite>("Sprites/Icons/blitz_i"), spawnPos, EnergyWidget.ENERGY_WIDGET_TRANSFORM.position, int.Parse(reward.Params["amount"])) { ShowImmediately = showEffectImmediately };
                        _messageBus.Publish(new EffectMessage(this, effect));
                        break;
                    case RewardType.Product:
                        // Products fly to the warehouse drop position of their template's first
                        // category; PaintingBox looks up its template by "painting_box_id" and
                        // PremiumShard by the fixed shard product id.
                        Vector3 targetPosition = WarehouseWidget.GET_DROP_POSITION(productManager.GetTemplate(reward.Params["product_id"]).Categories[0]);
                        CollectEffect productEffect = new CollectEffect(ProductUtils.GetProductImageSprite(productManager.GetTemplate(reward.Params["product_id"])), spawnPos, targetPosition, int.Parse(reward.Params["amount"])) { ShowImmediately = showEffectImmediately };
                        _messageBus.Publish(new EffectMessage(this, productEffect));
                        break;
                    case RewardType.PaintingBox:

                        Vector3 targetPositionpPainting = WarehouseWidget.GET_DROP_POSITION(productManager.GetTemplate(reward.Params["painting_box_id"]).Categories[0]);
                        CollectEffect productOaintingBoxEffect = new CollectEffect(ProductUtils.GetProductImageSprite(productManager.GetTemplate(reward.Params["painting_box_id"])), spawnPos, targetPositionpPainting, int.Parse(reward.Params["amount"])) { ShowImmediately = showEffectImmediately };
                        _messageBus.Publish(new EffectMessage(this, productOaintingBoxEffect));
                        break;
                    case RewardType.PremiumShard:
                        Vector3 targetPositionShard = WarehouseWidget.GET_DROP_POSITION(productManager.GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD).Categories[0]);
                        CollectEffect productShardEffect = new CollectEffect(ProductUtils.GetProductImageSprite(productManager.GetTemplate(ProductManager.PRODUCT_PREMIUM_SHARD)), spawnPos, targetPositionShard, int.Parse(reward.Params["amount"])) { ShowImmediately = showEffectImmediately };
                        _messageBus.Publish(new EffectMessage(this, productShardEffect));
                        break;
                }
            }
        }

        public void ShowRewards(List<VOReward> templateRewards, GameEntity entity = null, bool showEffectImmediately = false)
        {
            // Casts the list so both overloads share one path.
            ShowRewards(templateRewards.Cast<IReward>().ToList(), entity, showEffectImmediately);
        }

        /// <summary>
        /// Yes-button callback: Decoration, Building and Construction start a placement input mode
        /// whose submit event finishes the grant, while Pets and ExtraEmployee are granted at once.
        /// </summary>
        private void OnSubmitPendingReward(INotification notification)
        {
            if (_pendingRewardGrant == null)
            {
                return;
            }
            IConstructionManager constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
            
            IInputManager inputManager = ServiceLocator.Instance.GetService<IInputManager>();
            switch (_pendingRewardGrant.Reward.Type)
            {
                case RewardType.Decoration:
                    // Maps the decoration id to a construction id by text replacement, e.g.
                    // "deco_bench" becomes "construction_bench"; the later command still sends the
                    // unmodified decoration_id.
                    ConstructionPlacementInputMode mode = new ConstructionPlacementInputMode(constructionManager, _pendingRewardGrant.Reward.Params["decoration_id"].Replace("deco", "construction"));
                    inputManager.StartInputMode(mode);
                    // This OnSubmit handler is the GameEntity overload below, not this method.
                    mode.OnSubmit += OnSubmitPendingReward;
                    mode.OnDecline += OnDeclinePendingReward;
                    break;
                case RewardType.Pets:
                    OnSubmitPetPendingReward();
                    break;
                case RewardType.Building:
                    // Reuses the variable declared in the Decoration case, since all cases share
                    // one scope; "building" becomes "construction" in the id.
                    mode = new ConstructionPlacementInputMode(constructionManager, _pendingRewardGrant.Reward.Params["building_id"].Replace("building", "construction"));
                    inputManager.StartInputMode(mode);
                    mode.OnSubmit += OnSubmitBuildingPendingReward;
                    mode.OnDecline += OnDeclinePendingReward;
                    break;
                case RewardType.ExtraEmployee:
                    OnSubmitExtraEmployeePendingReward();
                    break;
                case RewardType.Construction:
                    // Construction ids are used as plan ids without replacement.
                    mode = new ConstructionPlacementInputMode(constructionManager, _pendingRewardGrant.Reward.Params["construction_id"]);
                    inputManager.StartInputMode(mode);
                    mode.OnSubmit += OnSubmitConstructionPendingReward;
                    mode.OnDecline += OnDeclinePendingReward;
                    break;
            }
        }

        /// <summary>
        /// Placement was cancelled; the reward stays in the user's pending list because no
        /// OnSubmitPendingRewardMessage is published.
        /// </summary>
        private void OnDeclinePendingReward()
        {
            _pendingRewardGrant = null;
        }

        /// <summary>
        /// Finishes a decoration placement: the placed entity's own data supplies NewId, and the
        /// command pairs it with the reward's decoration_id.
        /// </summary>
        private void OnSubmitPendingReward(GameEntity entity)
        {
            ParkObjectDataProvider provider = entity.GetModule<ParkObjectDataProvider>();
            GrantPendingRewardCommand pendingRewardCommand = new GrantPendingRewardCommand("createDecoration", provider);
            pendingRewardCommand.ConstructionId = (MongoId)_pendingRewardGrant.Reward.Params["decoration_id"];
            pendingRewardCommand.NewId = entity.GetModule<ParkObjectDataProvider>().Data.id;
            pendingRewardCommand.Execute();

            // Publish before clearing the slot, since the message carries the reward that the
            // constructor's subscription matches.
            _messageBus.Publish(new OnSubmitPendingRewardMessage(this, _pendingRewardGrant.Reward));
            _pendingRewardGrant = null;
        }

        /// <summary>
        /// Same flow as the decoration submit, with the building id and the building command.
        /// </summary>
        private void OnSubmitBuildingPendingReward(GameEntity entity)
        {
            ParkObjectDataProvider provider = entity.GetModule<ParkObjectDataProvider>();
            GrantBuildingRewardCommand buildingRewardCommand = new GrantBuildingRewardCommand("createBuilding", provider);
            buildingRewardCommand.ConstructionId = (MongoId)_pendingRewardGrant.Reward.Params["building_id"];
            buildingRewardCommand.NewId = entity.GetModule<ParkObjectDataProvider>().Data.id;
            buildingRewardCommand.Execute();

            _messageBus.Publish(new OnSubmitPendingRewardMessage(this, _pendingRewardGrant.Reward));
            _pendingRewardGrant = null;
        }

        /// <summary>
        /// The placed entity is only a preview: a new entity is built from the plan, given its cell
        /// and flip, activated and saved, and then the preview is removed from the current
        /// instance.
        /// </summary>
        private void OnSubmitConstructionPendingReward(GameEntity entity)
        {
            if (_pendingRewardGrant == null)
            {
                return;
            }
            IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            IConstructionManager constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
            IConstructionPlan constructionPlan = constructionManager.GetPlan((string)_pendingRewardGrant.Reward.Params["construction_id"]);
            GameEntity rewardEntity = factoryManager.CreateNewConstructionFromPlan(constructionPlan);
            rewardEntity.Spatial.MoveTo(entity.Spatial.Cell);
            // Flip toggles the orientation, so it is called only when the two entities differ.
            if (entity.Spatial.Flipped != rewardEntity.Spatial.Flipped)
            {
                rewardEntity.Spatial.Flip();
            }
            rewardEntity.CurrentState = GameEntityState.Active;
            ParkObjectDataProvider provider = rewardEntity.GetModule<ParkObjectDataProvider>();
            // The position is written to the data provider before the command reads that provider.
            provider.UpdatePosition();
            GrantConstructionPendingRewardCommand constructionRewardCommand = new GrantConstructionPendingRewardCommand("grantConstructionPendingReward", provider);
            constructionRewardCommand.ConstructionId = (MongoId)_pendingRewardGrant.Reward.Params["construction_id"];
            constructionRewardCommand.NewId = rewardEntity.GetModule<ParkObjectDataProvider>().Data.id;
            constructionRewardCommand.Execute();

            _messageBus.Publish(new OnSubmitPendingRewardMessage(this, _pendingRewardGrant.Reward));
            ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.RemoveEntity(entity);
            _pendingRewardGrant = null;
        }

        /// <summary>
        /// Pets need no placement: the pet is created from "pets_id", added to the own instance and
        /// saved under its generated id.
        /// </summary>
        private void OnSubmitPetPendingReward()
        {
            if (_pendingRewardGrant == null)
            {
                return;
            }
            IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            GameEntity rewardEntity = factoryManager.CreateNewPetFromTemplateId(_pendingRewardGrant.Reward.Params["pets_id"]);
            PetsDataProvider petData = rewardEntity.GetModule<PetsDataProvider>();
            
            ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.AddEntity(rewardEntity);

            CreatePetsCommand petCommand = new CreatePetsCommand("createRewardPets", petData);
            petCommand.NewId = petData.Data.id;
            petCommand.Execute();

            _messageBus.Publish(new OnSubmitPendingRewardMessage(this, _pendingRewardGrant.Reward));
            _pendingRewardGrant = null;
            // Focus uses the local entity, so it still works after the slot is cleared.
            _messageBus.Publish(new FocusMessage(rewardEntity.Spatial.Cell, this, true));

        }

        private void OnSubmitExtraEmployeePendingReward()
        {
            if (_pendingRewardGrant == null)
            {
                return;
            }
            ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.ParkData.MaySpawnExternalStoniesCounter++;
            // "skill_points" must parse as int; the park counter above is raised before the
            // command executes.
            GrantExtraEmployeeCommand extraCommand = new GrantExtraEmployeeCommand(3, WorkerType.External, null, int.Parse((string)_pendingRewardGrant.Reward.Params["skill_points"]));
            extraCommand.Execute();

            _messageBus.Publish(new OnSubmitPendingRewardMessage(this, _pendingRewardGrant.Reward));
            _pendingRewardGrant = null;
        }

        /// <summary>
        /// Expects "time_factor" as a float and "baby_skill_points" as an int; the target applies
        /// them and then shows its effect.
        /// </summary>
        public void GrantTimeSkipReward(VOReward reward, ITimeSkipable target)
        {
            target.ApplyTimeSkip(float.Parse(reward.Params["time_factor"]), int.Parse(reward.Params["baby_skill_points"]));
            target.ShowTimeSkipEffect();
        }

        public void OnGetRewardMultiplierTemplates(GetProductsResponse productsResponse)
        {
            _rewardMultipliers = productsResponse.RewardMultipliers;
        }

        /// <summary>
        /// Hooks the product response so multiplier templates are replaced each time it completes;
        /// the IsInitialized guard keeps the handler from being added twice.
        /// </summary>
        protected override void InitializeSelf()
        {
            if (IsInitialized)
            {
                return;
            }
            _productService.getProducts.OnComplete += OnGetRewardMultiplierTemplates;
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            // Unhooks the same handler; _rewardMultipliers keeps its last value.
            _productService.getProducts.OnComplete -= OnGetRewardMultiplierTemplates;
            IsInitializedSelf = false;
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        public override int PriorityNum
        {
            get { return 3; }
        }

        /// <summary>
        /// A reward has a multiplier when "multiplier_id" is present, non-empty and not "ignoreme".
        /// </summary>
        public bool RewardHasMultiplier(VOReward reward)
        {
            return reward.Params.ContainsKey("multiplier_id") && !string.IsNullOrEmpty(reward.Params["multiplier_id"]) && !reward.Params["multiplier_id"].Equals("ignoreme");
        }

        /// <summary>
        /// Applies the same window and level checks GrantReward uses before offering the popup, and
        /// returns false while no templates have arrived.
        /// </summary>
        public bool RewardHasActiveMultiplier(VOReward reward)
        {
            if (!RewardHasMultiplier(reward) || _rewardMultipliers == null)
            {
                return false;
            }
            VORewardMulitplier multiplier = _rewardMultipliers.FirstOrDefault(m => m.Id.Equals(reward.Params["multiplier_id"]));
            if (multiplier == null)
            {
                return false;
            }

            EpochTime duration = new EpochTime(multiplier.StartDate.ToLong() + multiplier.Duration);
            if (multiplier.StartDate.GetRemainingSeconds() > 0 || duration.GetRemainingSeconds() <= 0)
            {
                return false;
            }
            return _userManager.User.EvoLevel >= multiplier.MinEvolevel && _userManager.User.EvoLevel <= multiplier.MaxEvolevel;
        }


        /// <summary>
        /// Holder for the reward waiting in the pending slot.
        /// </summary>
        class PendingRewardGrant
        {
            public VOReward Reward;
        }
    }
}
