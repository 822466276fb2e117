/*
 * Entity module that holds one field's planting and growth state and drives its commands, pins and
 * visuals. Its state lives in the VOField Data object: CurrentSeed is the planted seed's product
 * id, and CompletionTime is null until growth starts. A seed with no timer means it is waiting for
 * a worker. Seeds arrive through HandleDrop or AddSeed, which either runs AddSeedCommand or first
 * offers to buy missing seeds. UpdateSimulation derives the finish and missing-worker pins and the
 * cached growth stage from the timer. Pin clicks start a harvest, while cancel and accelerate go
 * through confirmation popups.
 */
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Commands;
using GalsaNia.Quatatia.Modules.Agriculture.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agriculture.Park
{
    public class FieldDataProvider : WorkingPlace<VOFieldTemplate, VOField>, ISimulationListener, IEntityClickedModule, IJobProvider, IPinActionHandler, ISpriteNameProvider, IVisualStateProvider, IEntityDropHandler, IRemovable
    {
        public FieldDataProvider(GameEntity owner, VOFieldTemplate template, VOField field, IProductManager productManager, IMessageBus bus, IPaymentManager paymentManager) : base(owner, template, field, GameEntityTypeStone.FIELD)
        {
            createAction = "createField";
            updateAction = "updateField";
            removalAction = "removeField";
            _productManager = productManager;
            _messageBus = bus;
            _paymentManager = paymentManager;
            // The growth stage is cached at once so that HasVisualState works before the first
            // simulation update.
            UpdateSeedState();
            // Writes 1 into the shared Data object through WorkingPlaceData, replacing any value
            // it held.
            DropBonus = 1;
        }

        /// <summary>
        /// These four names are the visual states that HasVisualState compares against.
        /// </summary>
        private static string STATE_EMPTY = "empty";

        private static string GROWTH_0 = "level1";

        private static string GROWTH_50 = "level2";

        private static string GROWTH_100 = "level3";

        private string _currentGrowthState;

        // dependencies
        private IProductManager _productManager;

        private IMessageBus _messageBus;

        private IPaymentManager _paymentManager;

        // pins
        private readonly PinConfig _pinConfigMissingWorker = new PinConfig("missing_worker_icon", PinBaseType.NotificationMissingWorker, float.PositiveInfinity);

        /// <summary>
        /// Bubble variant of the finish pin: shown only off-screen and not spawned for assigned
        /// employees.
        /// </summary>
        private readonly PinConfig _finishPinConfigBubble = new PinConfig("icon_finish", PinBaseType.Info, float.PositiveInfinity)
        {
            Depth = 2,
            SpawnPinsForAssignedEmployees = false,
            IconName = "icon_finish",
            PinBaseType = PinBaseType.Bubble,
            ShowOffSceen = true,
            ShowOnScreen = false
        };

        public float DropBonus { get { return WorkingPlaceData.DropBonus; } set { WorkingPlaceData.DropBonus = value; } }

        /// <summary>
        /// Null when no seed is planted; otherwise the seed id is resolved to its template through
        /// the product manager.
        /// </summary>
        public IProductTemplate CurrentProduct
        {
            get
            {
                if (Data.CurrentSeed == null)
                {
                    return null;
                }

                return _productManager.GetTemplate(Data.CurrentSeed);
            }
        }

        public ISeedInfo CurrentSeed
        {
            get
            {
                return CurrentProduct != null ? CurrentProduct.GetExtensionData<ISeedInfo>() : null;
            }
        }

        public EpochTime CompletionTime
        {
            get
            {
                return Data.CompletionTime;
            }
        }

        public void AddSeed(ISeedInfo product)
        {
            // Only one seed per field; an empty string counts as no seed here.
            if (!string.IsNullOrEmpty(Data.CurrentSeed))
            {
                // one Seed per field
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("message_field_already_planted"), Color.red, Owner.Spatial.CenterCell, default(Vector2), null));
                return;
            }

            // Command must not be executed before checking the missing products!
            ICommand command = new AddSeedCommand(this, product.ProductTemplate);

            // Example: NeededSeedAmount 4 with 3 in stock opens the purchase popup, listing a
            // count of 4 for the seed product.
            if (_productManager.GetProductCount(product.ProductTemplate.Id) < Template.NeededSeedAmount)
            {
                // not enough seeds
                var productsCount = new List<ProductCount>(1)
                {
                    new ProductCount
                    {
                        Count = Template.NeededSeedAmount,
                        Product = product.ProductTemplate
                    }
                };

                var resumeData = new Dictionary<string, object>();
                // Identifies this working place in the resume data passed to the buy command.
                resumeData.Add("object_type", WorkingPlaceType.TypeString);
                resumeData.Add("object_id", WorkingPlaceName);

                var buyMissing = new BuyMissingProductsCommand(productsCount, command, resumeData);
                // The buy request reaches the payment manager only when the popup is confirmed;
                // declining leaves the field unplanted.
                buyMissing.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"), Loca.Get("popup_buy_missing_resources_field"), _ => _paymentManager.ExecuteRequest(buyMissing), "berateradon");
            }
            else
            {
                // The missing-worker pin appears straight away; UpdateSimulation keeps it while a
                // seed is set, no timer runs and no worker is walking.
                command.Execute();

                // missing worker icon message
                Owner.GetModule<PinModule>().ShowPin(_pinConfigMissingWorker);
            }
        }

        public void FinishSeed()
        {
            // WorkBonus is raised to at least 1 before pricing.
            if (Data.WorkBonus < 1)
            {
                Data.WorkBonus = 1;
            }

            // show accelerate popup
            ISeedInfo seed = CurrentProduct.GetExtensionData<ISeedInfo>();
            int totalTimerSeconds = seed.GrowthDuration;
            // Seconds already grown. Example: GrowthDuration 600 and 200 remaining give 400. A
            // remaining time above the duration clamps to 0, and a missing timer counts as 0.
            int alreadyFinishedTime = Data.CompletionTime == null ? 0 : Math.Max(totalTimerSeconds - (int)Data.CompletionTime.GetRemainingSeconds(), 0);
            // The working-option factor is cast to int, so a fractional factor is truncated, for
            // example 1.5 becomes 1.
            IPrice price = _paymentManager.GetCompletionPrice(seed, alreadyFinishedTime, totalTimerSeconds, (int) WorkingOption.GetFactor(Data.WorkingOption));
            // Rounds the price up, with a minimum of 1.
            price.Amount = (uint) Mathf.Max(1, Mathf.Ceil(price.Amount));
            AccelerateSeedRequest request = new AccelerateSeedRequest(price, this);

            // Needs a planted seed, since CurrentProduct is dereferenced above without a null
            // check.
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_seed_content"), _ =>
            {
                _paymentManager.ExecuteRequest(request);
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(FieldIngameInfo), Owner));
            });
        }

        /// <summary>
        /// With no timer, the stage is "empty" when no seed is planted and "level1" when one is.
        /// Otherwise the remaining share of GrowthDuration picks it. Example: with 600 seconds of
        /// growth, 300 remaining gives 0.5, which is "level2". With 301 remaining it stays
        /// "level1", and at 0 or below it is "level3".
        /// </summary>
        private void UpdateSeedState()
        {
            if (Data.CompletionTime == null)
            {
                if (CurrentProduct == null)
                {
                    _currentGrowthState = STATE_EMPTY;
                }
                else
                {
                    _currentGrowthState = GROWTH_0;
                }
            }
            else
            {
                long remainingSeconds = Data.CompletionTime.GetRemainingSeconds();
                if (remainingSeconds <= 0)
                {
                    _currentGrowthState = GROWTH_100;
                }
                else if (remainingSeconds / (float)CurrentSeed.GrowthDuration <= 0.5f)
                {
                    _currentGrowthState = GROWTH_50;
                }
                else
                {
                    _currentGrowthState = GROWTH_0;
                }
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// The finish pin shows while the timer has run out, and the bubble is added only when no
        /// employee is assigned. The growth stage is recomputed last, so HasVisualState reflects
        /// this update.
        /// </summary>
        public void UpdateSimulation()
        {
            if (Data.CompletionTime != null && Data.CompletionTime.GetRemainingSeconds() <= 0)
            {
                Owner.GetModule<PinModule>().ShowPin(PinTemplate.PIN_FINISH);

                //mark finished Seed
                if (Owner.HasModule<WorkingPlaceAssignmentModule>())
                {
                    if (Owner.GetModule<WorkingPlaceAssignmentModule>().CurrentAssignedEmployees.Count() == 0)
                    {
                        Owner.GetModule<PinModule>().ShowPin(_finishPinConfigBubble);
                    }
                }
            }
            else
            {
                // hide completion pin
                Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);
            }

            // missing worker icon
            if (Data.CurrentSeed != null && Data.CompletionTime == null && !IsWorkerWalking)
            {
                Owner.GetModule<PinModule>().ShowPin(_pinConfigMissingWorker);
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(_pinConfigMissingWorker);
            }

            UpdateSeedState();
        }

        /// <summary>
        /// Opens the info panel only in the player's own park, with a seed planted and growth
        /// unfinished. The return value is ownPark either way.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            ISeedInfo seed = CurrentSeed;

            if (ownPark && seed != null)
            {
                if (Data.CompletionTime == null || Data.CompletionTime.GetRemainingSeconds() > 0)
                {
                    _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(FieldIngameInfo), Owner));
                }
            }

            return ownPark;
        }

        public void Cancel()
        {
            // True whenever the seed is not finished: either no timer yet or time still remaining.
            if ((Data.CompletionTime != null && Data.CompletionTime.GetRemainingSeconds() > 0) || Data.CompletionTime == null)
            {
                _messageBus.Publish(new ShowTextMessage(this, Loca.Get("popup_cancel_production_content"), Loca.Get("production_button_abort"), string.Empty, new NotificationButton(Loca.Get("alert_button_ok"), _ =>
                {
                    OnCancelConfirmed();
                })));
            }
        }

        private void OnCancelConfirmed()
        {
            // Runs only after the OK button in the text message, never directly from Cancel.
            var command = new CancelSeedCommand(this);
            command.Execute();
            _messageBus.Publish(new HideIngameInfoMessage(this, typeof(FieldIngameInfo), Owner));
        }

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                // While a seed is planted, a handled click suppresses the context menu.
                return CurrentSeed != null;
            }
        }

        public Type ContextMenu
        {
            get
            {
                return typeof(FieldContextMenu);
            }
        }

        public override WorkingPlaceResultType ResultType
        {
            get
            {
                return WorkingPlaceResultType.Food;
            }
        }

        public override IWorkingPlaceData WorkingPlaceData
        {
            get
            {
                return Data;
            }
        }

        public override IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            get
            {
                // The seed info doubles as the working-place template, so it is null on an empty
                // field.
                return CurrentSeed;
            }
        }

        public override WorkingPlaceType WorkingPlaceType
        {
            get
            {
                return WorkingPlaceType.FIELD;
            }
        }

        protected override float GetWorkDuration()
        {
            // Needs a planted seed; on an empty field CurrentProduct is null.
            return (CurrentProduct.GetExtensionData<ISeedInfo>()).GrowthDuration;
        }

        public override float GetDurabilityLoss(float workTimeSeconds)
        {
            // Work time is normalized against GrowthDuration for the current option, then scaled
            // by the seed's loss and the option factor. GetExperienceGain does the same with
            // ExperienceGain.
            float factor = WorkingPlace.GetNormalizedWorkTime(CurrentSeed.GrowthDuration, workTimeSeconds, Data.WorkingOption);

            return CurrentSeed.DurabilityLoss * factor * WorkingOption.GetFactor(Data.WorkingOption);
        }

        public override float GetExperienceGain(float workTimeSeconds)
        {
            float factor = WorkingPlace.GetNormalizedWorkTime(CurrentSeed.GrowthDuration, workTimeSeconds, Data.WorkingOption);

            return CurrentSeed.ExperienceGain * factor * WorkingOption.GetFactor(Data.WorkingOption);
        }

        public override int MaxWorkers
        {
            get
            {
                return Template.MaxWorkers;
            }
        }

        public override IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            // Returns null rather than an empty sequence.
            return null;
        }

        public override IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            // The only icon is the current seed's skin, so a seed must be planted.
            return new[] { CurrentProduct.Skin };
        }

        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            // jobType is ignored: a job is offered whenever a seed is planted, finished or not.
            if (CurrentProduct == null)
            {
                return HasJobResultType.None;
            }

            return HasJobResultType.Accept;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            if (pinConfig.PinType == PinTemplate.PIN_FINISH.PinType)
            {
                // hide completion pin
                Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);

                if (HasWarehouseSpaceForCurrentDrop())
                {
                    //command the server
                    var colCommand = new HarvestFieldCommand(this);
                    colCommand.Execute();
                }
                else
                {
                    // show no space left message
                    _productManager.ShowNoSpaceLeftMessage();
                }

                // Published whether or not the harvest ran.
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(FieldIngameInfo), Owner));
            }
            else if (pinConfig.PinType == _pinConfigMissingWorker.PinType)
            {
                // show the missing worker info
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
        }

        public void HandleDrop(object draggedObject)
        {
            // Accepts either a seed info itself or a user product whose template carries seed
            // data; anything else is silently ignored.
            var seedInfo = (draggedObject as ISeedInfo);
            if (seedInfo == null)
            {
                // not a seed info
                var product = (draggedObject as IUserProduct);

                if (product == null)
                {
                    // not a product
                    return;
                }

                if (!product.ProductTemplate.HasExtensionData<ISeedInfo>())
                {
                    // no seed product
                    return;
                }

                seedInfo = product.ProductTemplate.GetExtensionData<ISeedInfo>();
            }

            AddSeed(seedInfo);
        }

        public bool ProvidesSkinNameForComponent(GameObjectComponentRef def)
        {
            // Only the component with id "crop" takes its skin from this provider.
            return def.id == "crop";
        }

        public string GetSkinNameForComponent(GameObjectComponentRef def)
        {
            return CurrentSeed != null ? CurrentSeed.Skin : "empty";
        }

        public bool HasVisualState(string state)
        {
            // Compares against the stage cached by UpdateSeedState, not a fresh calculation.
            return _currentGrowthState == state;
        }

        private bool HasWarehouseSpaceForCurrentDrop()
        {
            // Example: two harvest results need space for two ProductCount entries, each with the
            // amount HarvestFieldCommand will later add.
            var productsChanged = new List<ProductCount>();
            foreach (var harvestResult in CurrentSeed.HarvestResults)
            {
                productsChanged.Add(new ProductCount()
                {
                    Product = _productManager.GetTemplate(harvestResult.ProductId),
                    Count = Mathf.RoundToInt(harvestResult.Quantity * Template.NeededSeedAmount * DropBonus * WorkingOption.GetFactor(WorkingPlaceData.WorkingOption)),
                });
            }
            return _productManager.HasWarehouseSpace(productsChanged);
        }

        public bool Removable()
        {
            // Removable only when neither a seed nor a timer is set.
            return Data.CompletionTime == null && CurrentProduct == null;
        }
    }
}
