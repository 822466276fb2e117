/*
 * Tracks one game entity's upgrades. Each upgrade record is matched to its template, and the first
 * record that is planned or started counts as the current upgrade, which the working-place, job
 * and UI members all read. Player actions (plan, start, cancel, abort, accelerate, and finish
 * through a pin) become command objects or payment requests, and UI changes are published on the
 * message bus. Each simulation update sets the render state and shows or hides pins based on the
 * current record's flags and completion time. The visual state string starts at the last finished
 * upgrade and moves forward when a finish pin is committed.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Upgrades.Commands;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using System;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Quatatia.Modules.Effects;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeModule : IGameEntityModule, IVisualStateProvider, ITimeProvider, ISimulationListener,
                                 IPinActionHandler, IWorkingPlace, IJobProvider, IEntityClickedModule
    {
        public IUpgradable UpgradeTarget;

        /// <summary>
        /// Pin shown on the entity once the current upgrade's completion time has run out. It is
        /// also shown on the employees assigned to it.
        /// </summary>
        private readonly PinConfig _pinConfigFinishUpgrade = new PinConfig("icon_finish_upgrade", PinBaseType.Info,
            float.PositiveInfinity)
        {
            IconName = "icon_finish",
            SpawnPinsForAssignedEmployees = true
        };

        /// <summary>
        /// Variant of the finish pin drawn as a bubble. It is shown only off screen and not on
        /// assigned employees.
        /// </summary>
        private readonly PinConfig _pinConfigFinishUpgradeBubble = new PinConfig("icon_finish_upgrade", PinBaseType.Info,
            float.PositiveInfinity)
        {
            IconName = "icon_finish",
            SpawnPinsForAssignedEmployees = false,
            PinBaseType = PinBaseType.Bubble,
            ShowOffSceen = true,
            ShowOnScreen = false
        };

        /// <summary>
        /// Pin shown while an upgrade has left the planned state but has no completion time yet,
        /// which UpdateSimulation treats as having no worker.
        /// </summary>
        private readonly PinConfig _pinConfigMissingWorker = new PinConfig("upgrade_missing_worker_icon",
            PinBaseType.NotificationMissingWorker,
            float.PositiveInfinity)
        {
            EmployeesOverridePin = true,
            OffsetY = 25
        };


        private IMessageBus _messageBus;
        private IPaymentManager _paymentManager;
        private IProductManager _productManager;

        /// <summary>
        /// Upgrade id that HasVisualState compares against. It is either the last finished
        /// upgrade's id or an id derived from the first template.
        /// </summary>
        private string _currentUpgradeState;

        /// <summary>
        /// Templates must be assigned before SetUpgradeTemplates and SetCurrentUpgradeState run,
        /// because both read them. The payment and product managers are fetched from the global
        /// service locator.
        /// </summary>
        public UpgradeModule(IEnumerable<VOUpgradeTemplate> upgradeTemplates, List<VOUpgrade> upgrades, IUpgradable upgradable, IMessageBus messageBus)
        {
            Templates = upgradeTemplates;
            CurrentUpgrades = upgrades;
            UpgradeTarget = upgradable;
            _messageBus = messageBus;

            IServiceLocator serviceLocator = ServiceLocator.Instance;
            _paymentManager = serviceLocator.GetService<IPaymentManager>();
            _productManager = serviceLocator.GetService<IProductManager>();
            SetUpgradeTemplates();
            VOUpgrade last = null;
            if (upgrades != null)
            {
                // Keeps the last finished record in list order. For example, with [a finished, b
                // finished, c planned] the starting state becomes b's id.
                foreach (VOUpgrade upgrade in upgrades)
                {
                    if (upgrade.Finished)
                    {
                        last = upgrade;
                    }
                }
            }
            SetCurrentUpgradeState(last);
        }

        public GameEntity Owner { get; set; }

        public IEnumerable<VOUpgradeTemplate> Templates { get; private set; }
        public List<VOUpgrade> CurrentUpgrades { get; private set; }

        /// <summary>
        /// Expects at least one template when no upgrade has been finished.
        /// </summary>
        private void SetCurrentUpgradeState(VOUpgrade last)
        {
            if (last != null)
            {
                _currentUpgradeState = last.UpgradeId;
            }
            else
            {
                string nextUpgradeId = Templates.FirstOrDefault().Id;
                // Replaces the last character of the first template id with "0". For example,
                // "hall_3" becomes "hall_0".
                _currentUpgradeState = nextUpgradeId.Substring(0, nextUpgradeId.Length - 1) + "0";
            }
        }

        private void SetUpgradeTemplates()
        {
            if (CurrentUpgrades != null)
            {
                foreach (VOUpgrade upgrade in CurrentUpgrades)
                {
                    // First throws InvalidOperationException if a record's UpgradeId matches no
                    // template.
                    upgrade.Template = Templates.First(template => template.Id == upgrade.UpgradeId);
                }
            }
        }

        public void PlanUpgrade(VOUpgradeTemplate upgrade)
        {
            // Any existing record with this id blocks planning again, including a finished one.
            if (!CurrentUpgrades.Any(e => e.UpgradeId == upgrade.Id))
            {
                PlanUpgradeCommand planCommand = new PlanUpgradeCommand(this, upgrade);
                planCommand.Execute();
            }
        }

        public void CancelOrAbortUpgrade()
        {
            VOUpgrade upgrade = GetCurrentUpgrade();
            if (upgrade != null)
            {
                // A record that is both planned and started, or neither, matches no branch and
                // nothing happens.
                if (upgrade.Planned && !upgrade.Started) //just planned, can be canceled
                {
                    _CancelUpgrade(upgrade);
                }
                else if (!upgrade.Planned && upgrade.Started) //already started, need to show alert first
                {
                    // The abort only runs from the popup's OK button callback, so nothing is
                    // removed until the player confirms.
                    ShowPopupMessage popup = new ShowTextMessage(
                        this,
                        Loca.Get("popup_abort_upgrade_content"),
                        Loca.Get("popup_abort_upgrade_title"),
                        string.Empty,
                        new[] {
                            new NotificationButton(Loca.Get("alert_button_ok"),
                                                   _ => _AbortUpgrade(upgrade)),
                        });
                    _messageBus.Publish(popup);
                }
            }
        }

        private void _CancelUpgrade(VOUpgrade upgrade)
        {
            CancelUpgradeCommand cancelCommand = new CancelUpgradeCommand(this, upgrade);
            cancelCommand.Execute();

            // Closes the upgrade info panel for this entity once the command has run.
            _messageBus.Publish(
                new HideIngameInfoMessage(
                    this,
                    typeof(UpgradeIngameInfo),
                    Owner,
                    true));
        }

        private void _AbortUpgrade(VOUpgrade upgrade)
        {
            AbortUpgradeCommand removeCommand = new AbortUpgradeCommand(this, upgrade);
            removeCommand.Execute();

            _messageBus.Publish(
                new HideIngameInfoMessage(
                    this,
                    typeof(UpgradeIngameInfo),
                    Owner,
                    true));
        }

        /// <summary>
        /// Must only be called while a current upgrade exists. Only the first premium-currency
        /// entry's amount is passed on, and the actual start is deferred to the validation
        /// callback.
        /// </summary>
        public void StartUpgrade()
        {
            VOUpgradeTemplate upgradeTemplate = GetCurrentUpgrade().Template;
            IEnumerable<VOProductEntry> premResourcesEntries = upgradeTemplate.RequiredProducts.Where(entry => entry.ProductTemplate.Id == ProductManager.PRODUCT_CURRENCY_PREMIUM);
            bool hasPremResources = premResourcesEntries.Any();
            uint neededPremAmount = (uint)(hasPremResources ? premResourcesEntries.First().Amount : 0);

            _productManager.ValidatePremiumResource("upgrade", hasPremResources, neededPremAmount, delegate { _StartUpgrade(upgradeTemplate); });
        }

        private void _StartUpgrade(VOUpgradeTemplate upgrade)
        {
            StartUpgradeCommand startCommand = new StartUpgradeCommand(this, upgrade);

            // Converts the template's required products into counts so the product manager can
            // report what is missing.
            List<ProductCount> requiredProducts = new List<ProductCount>();
            foreach (VOProductEntry product in upgrade.RequiredProducts)
            {
                requiredProducts.Add(new ProductCount { Count = product.Amount, Product = product.ProductTemplate });
            }

            IEnumerable<ProductCount> missingProducts = _productManager.GetMissingProducts(requiredProducts);

            // A missing product with price 0 cannot be bought, so an error popup is shown and the
            // start does not happen.
            if (missingProducts.Any(e => e.Product.Price == 0f))
            {
                _messageBus.Publish(
                    new ShowTextMessage(
                        this,
                        Loca.Get("may_not_buy_product_popup_content"),
                        Loca.Get("may_not_buy_product_popup_title"),
                        "error"));
            }
            else if (missingProducts.Any())
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("object_type", WorkingPlaceType.TypeString);
                properties.Add("object_id", WorkingPlaceName);
                // The start command is handed to the purchase command rather than executed here.
                // The properties identify this working place for the purchase.
                BuyMissingProductsCommand buyMissing = new BuyMissingProductsCommand(missingProducts, startCommand, properties);
                buyMissing.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"),
                    Loca.Get("popup_buy_missing_resources_upgrade"), delegate(INotification notification)
                     {
                         _paymentManager.ExecuteRequest(buyMissing);
                         _messageBus.Publish(new UpgradeChangedMessage(this));
                     },
                    "berateradon"
                    );
            }
            else
            {
                startCommand.Execute();
            }
        }

        public void AccelerateUpgrade()
        {
            IPrice buyOption = _paymentManager.GetBuyOption("finish_upgrade_base");
            // Cost scales with whole hours, rounded up: remaining time while a timer runs,
            // otherwise the template's full duration in seconds. For example, 5400 s gives 1.5,
            // which rounds up to 2, so the price is twice the base amount.
            uint modificator = CompletionTime != null ? (uint)Math.Ceiling(CompletionTime.GetRemainingSeconds() / 60D / 60D) : (uint)Math.Ceiling(GetCurrentUpgrade().Template.UpgradeDuration / 60D / 60D);
            VOPrice price = new VOPrice
            {
                Currency = buyOption.Currency,
                Amount = buyOption.Amount * modificator
            };
            AccelerateUpgradeRequest request = new AccelerateUpgradeRequest(price, this);
            // Payment runs only after the player confirms the popup. The info panel is then closed
            // and a change message published.
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_upgrade_content"), delegate(INotification notification)
             {
                 _paymentManager.ExecuteRequest(request);
                 _messageBus.Publish(
                    new HideIngameInfoMessage(
                        this,
                        typeof(UpgradeIngameInfo),
                        Owner,
                        true));
                 _messageBus.Publish(new UpgradeChangedMessage(this));
             });
        }

        public int CurrentStage => UpgradeTarget.UpgradeStage;

        public bool HasVisualState(string state)
        {
            return _currentUpgradeState == state;
        }

        /// <summary>
        /// Writes the renderer state only when it differs from the current one.
        /// </summary>
        private void SetRenderState(string state)
        {
            if (state != Owner.Renderer.State)
            {
                Owner.Renderer.State = state;
            }
        }

        public EpochTime CompletionTime
        {
            get
            {
                VOUpgrade current = GetCurrentUpgrade();
                return current != null ? current.CompletionTime : null;
            }
        }

        /// <summary>
        /// Returns the first record in list order that is planned or started. It returns null when
        /// the list is null or holds only finished or idle records.
        /// </summary>
        public VOUpgrade GetCurrentUpgrade()
        {
            if (CurrentUpgrades != null)
            {
                for (int i = 0; i < CurrentUpgrades.Count(); i++)
                {
                    VOUpgrade element = CurrentUpgrades.ElementAt(i);

                    if (element.Planned || element.Started)
                    {
                        return element;
                    }
                }
            }
            return null;
        }

        #region Simulation

        public string WorkingPlaceName
        {
            get
            {
                // Falls back to "upgrade" when no upgrade is current.
                return GetCurrentUpgrade() != null ? GetCurrentUpgrade().Template.Id : "upgrade";
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            VOUpgrade upgrade = GetCurrentUpgrade();
            if (upgrade != null)
            {
                // Any current upgrade, whether planned or running, puts the entity into the
                // "upgrading" render state. With none, the state is cleared to null.
                SetRenderState("upgrading");
                bool noWorker = !upgrade.Planned && upgrade.CompletionTime == null;
                if (noWorker)
                {
                    Owner.GetModule<PinModule>().ShowPin(_pinConfigMissingWorker);
                }
                else
                {
                    Owner.GetModule<PinModule>().HidePin(_pinConfigMissingWorker);
                }

                // The finish pin is only ever shown here. It is hidden again in CommitPinAction,
                // not in this method.
                if (upgrade.CompletionTime != null && upgrade.CompletionTime.GetRemainingSeconds() <= 0)
                {
                    Owner.GetModule<PinModule>().ShowPin(_pinConfigFinishUpgrade);
                }

            }
            else
            {
                SetRenderState(null);
            }

        }

        #endregion Simulation

        #region UI Interaction

        public void CommitPinAction(PinConfig pinConfig)
        {
            // The finish pin is matched by PinType, while the missing-worker pin must be the same
            // instance.
            if (pinConfig.PinType == _pinConfigFinishUpgrade.PinType)
            {
                VOUpgrade upgradeInCompletion = GetCurrentUpgrade();

                //remove pin
                Owner.GetModule<PinModule>().HidePin(_pinConfigFinishUpgrade);

                // The record is read before the command runs, so the visual state can be moved to
                // its id afterwards.
                FinishUpgradeCommand finishUpgrade = new FinishUpgradeCommand(this, upgradeInCompletion);
                finishUpgrade.Execute();

                _currentUpgradeState = upgradeInCompletion.UpgradeId;
            }
            else if (pinConfig == _pinConfigMissingWorker)
            {
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
        }

        #endregion UI Interaction

        public bool IsWorkerWalking { get; set; }
        public IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            get
            {
                VOUpgrade current = GetCurrentUpgrade();
                return current != null ? current.Template : null;
            }
        }

        public IWorkingPlaceData WorkingPlaceData
        {
            get
            {
                VOUpgrade current = GetCurrentUpgrade();
                return current != null ? current : null;
            }
        }

        public WorkingPlaceType WorkingPlaceType => UpgradeTarget.UpgradeWorkingPlaceType;

        public string WorkingPlaceId => UpgradeTarget.Id;

        public PathGroups AllowedPathGroups => PathGroups.AllDudes;

        /// <summary>
        /// Requires a current upgrade; the template's UpgradeDuration is passed on as the base work
        /// time.
        /// </summary>
        public void UpdateWorkTime(float workBonus)
        {
            VOUpgrade current = GetCurrentUpgrade();
            WorkingPlace.UpdateWorkTime(this, workBonus, current.Template.UpgradeDuration);
        }

        /// <summary>
        /// Defaults to one worker when no upgrade is current.
        /// </summary>
        public int MaxWorkers => GetCurrentUpgrade() != null ? GetCurrentUpgrade().Template.MaxWorkers : 1;

        /// <summary>
        /// This getter and the durability and experience methods below assume a current upgrade
        /// exists. The durability and experience methods scale the template rate linearly, so a
        /// rate of 0.5 over 10 seconds gives 5.
        /// </summary>
        public float WorkBonus => GetCurrentUpgrade().WorkBonus;

        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            ContextMenuButtonConfig config = new ContextMenuButtonConfig();
            config.Icon = GetIcons().FirstOrDefault();
            return config;
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return null;
        }

        public float GetDurabilityLoss(float workTimeSeconds)
        {
            return GetCurrentUpgrade().Template.DurabilityLoss * workTimeSeconds;
        }

        public float GetDurabilityLossUnits()
        {
            return GetCurrentUpgrade().Template.DurabilityLoss;
        }

        public float GetExperienceGain(float workTimeSeconds)
        {
            return GetCurrentUpgrade().Template.ExperienceGain * workTimeSeconds;
        }

        public int GetNeededFood()
        {
            return WorkingPlaceTemplate != null ? WorkingPlaceTemplate.NeededFood : 0;
        }

        public void PlayStateEffect()
        {
        }

        public void ResetStateEffect()
        {
        }

        public void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {

        }

        /// <summary>
        /// Returns the same single icon whatever employee is passed, which GetJobButtonConfig picks
        /// up.
        /// </summary>
        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            return new[] { "build_icon" };
        }

        public WorkingPlaceResultType ResultType => WorkingPlaceResultType.None;

        /// <summary>
        /// A research slot or praying module that is active on the same entity blocks upgrade work.
        /// Otherwise a job is offered only once the current upgrade is no longer merely planned.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            if (Owner.HasModule<GalsaNia.Quatatia.Modules.Research.ResearchSlotModule>() && Owner.GetModule<GalsaNia.Quatatia.Modules.Research.ResearchSlotModule>().Active)
            {
                return HasJobResultType.None;
            }
            if (Owner.HasModule<GalsaNia.Quatatia.Modules.Praying.PrayingModule>() && Owner.GetModule<GalsaNia.Quatatia.Modules.Praying.PrayingModule>().Active)
            {
                return HasJobResultType.None;
            }
            if (GetCurrentUpgrade() != null && !GetCurrentUpgrade().Planned)
            {
                return HasJobResultType.Accept;
            }

            return HasJobResultType.None;
        }

        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            return false;
        }

        #region IEntityClickedModule
        public bool EntityClicked(bool ownPark)
        {
            VOUpgrade currentUpgrade = GetCurrentUpgrade();
            // Only the owner's park opens the info panel, and only while the upgrade is unfinished
            // or has no timer. An expired upgrade is left to the finish pin.
            if (ownPark && currentUpgrade != null)
            {
                if (currentUpgrade.CompletionTime == null || currentUpgrade.CompletionTime.GetRemainingSeconds() > 0)
                {
                    _messageBus.Publish(
                        new ShowIngameInfoMessage(
                        this,
                        typeof(UpgradeIngameInfo),
                        Owner, true));
                    // Returns true only when the info panel was published.
                    return true;
                }
            }

            return false;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public Type ContextMenu
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// The module counts as active exactly while a planned or started upgrade exists.
        /// </summary>
        public bool Active => GetCurrentUpgrade() != null;
    }
}
