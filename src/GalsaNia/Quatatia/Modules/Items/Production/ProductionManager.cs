/*
 * Loads product conversion recipes from the product manager's cached response during
 * initialization and links every recipe entry to its product template. Afterwards it answers which
 * conversions a building offers. Starting, accelerating and cancelling production all run through
 * player confirmations. Starting first checks premium-currency costs and then refuses, offers to
 * buy missing inputs, or runs the start command directly. Acceleration prices the remaining time
 * in premium currency and executes a payment request. Conversion lookups assume InitializeSelf has
 * already filled _productConversions.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Potions.Commands;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.Tasks;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvario.Stonies.Modules.TimeChallenge;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionManager : InitializableService, IProductionManager
    {
        private ICoroutineStarter _coroutineStarter;
        private readonly IPaymentManager _paymentManager;

        /// <summary>
        /// Set by getProductConversions_OnComplete during InitializeSelf; the lookup methods below
        /// expect it to be filled.
        /// </summary>
        private List<VOProductConversion> _productConversions;

        private readonly ProductionService _productionService;
        private readonly IProductManager _productManager;
        private readonly ITimeChallengeManager _timeChallengeManager;

        public ProductionManager(IMessageBus bus, ProductionService service, IProductManager productManager,
            ITaskFactory taskFactory, IStatistics statistic, IPaymentManager paymentManager, ICoroutineStarter coroutineStarter) : base(bus)
        {
            _productionService = service;
            _productManager = productManager;
            _paymentManager = paymentManager;
            _coroutineStarter = coroutineStarter;

            // Registers the factory for "produce" tasks: a counting task whose goal is the parsed
            // "amount" parameter and whose progress reads the statistic named after the product id
            // plus "_produced", so product id "p1" tracks "p1_produced".
            taskFactory.AddTaskCreationHandler(
                "produce",
                (taskParams, startCount, active) =>
                {
                    var task = new CountingTask(float.Parse(taskParams["amount"]), startCount, active,
                        new StatisticTaskProgress(statistic, taskParams["product_id"] + "_produced", true));
                    // Uses the same statistic key as the progress source above, so progress and
                    // trigger refer to one counter.
                    task.AddTrigger(new StatisticChangedTrigger(_bus, taskParams["product_id"] + "_produced"));
                    task.IconProvider = new ProductTaskIconProvider(taskParams["product_id"]);
                    task.Action = CreateTaskAction;
                    return task;
                }
            );

            // Resolved through the service locator instead of the constructor, so it must already
            // be registered when this manager is built.
            _timeChallengeManager = ServiceLocator.Instance.GetService<ITimeChallengeManager>();
        }

        public override int PriorityNum
        {
            get { return 3; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        /// <summary>
        /// The product manager must be initialized first, because InitializeSelf reads its products
        /// response and resolves templates through it.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
        {
            get { return new[] { _productManager }; }
        }

        /// <summary>
        /// Keeps conversions of the given building whose time challenge is absent or currently
        /// active; a null TimeChallengeId means always available. The query is lazy, so the
        /// challenge check runs each time the result is enumerated.
        /// </summary>
        public IEnumerable<IProductConversion> GetProductConversionsForBuilding(string buildingTemplateId)
        {
            return _productConversions.Where(c => 
            c.BuildingId == buildingTemplateId &&
            (c.TimeChallengeId == null || _timeChallengeManager.IsChallengeActive(c.TimeChallengeId))).Cast<IProductConversion>();
        }

        public IProductConversion GetConversion(string productConversionId)
        {
            // Null when no conversion has this id.
            return _productConversions.FirstOrDefault(c => c.Id == productConversionId);
        }

        /// <summary>
        /// Returns the first conversion that lists the template among its results; if several
        /// produce it, list order decides.
        /// </summary>
        public IProductConversion GetConversion(IProductTemplate template)
        {
            return _productConversions.FirstOrDefault(c => c.ProductResults.Any(p => p.Product.Id == (string)template.Id));
        }

        public void UpdateProductionSlots(List<JToken> slots)
        {
            foreach (var slot in slots)
            {
                UpdateProductionSlot(slot);
            }
        }

        /// <summary>
        /// Scales each source quantity by the number of batches, e.g. 3 of an input with quantity 2
        /// needs 6, and lets the product manager report what the player lacks.
        /// </summary>
        public IEnumerable<ProductCount> GetMissingProducts(IProductConversion conversion, int quantity = 1)
        {
            var neededProducts = new List<ProductCount>();
            foreach (var conversionEntry in conversion.ProductSources)
            {
                neededProducts.Add(new ProductCount {Product = conversionEntry.Product, Count = conversionEntry.Quantity * quantity});
            }
            return _productManager.GetMissingProducts(neededProducts);
        }

        /// <summary>
        /// Does nothing when no conversion is chosen; the start itself only happens inside the
        /// ValidatePremiumResource callback.
        /// </summary>
        public void StartProduction(IProductionSlot slot, GameEntity building)
        {
            if (slot.ProductConversion != null)
            {
                var premiumEntries = slot.ProductConversion.ProductSources.Where(entry => entry.Product.Id == ProductManager.PRODUCT_CURRENCY_PREMIUM);
                var hasPremium = premiumEntries.Any();
                // Only the first premium entry's quantity counts; with none the cost is 0 and
                // hasPremium is false.
                var premiumCosts = (uint)(hasPremium ? premiumEntries.First().Quantity : 0);
                _productManager.ValidatePremiumResource("production", hasPremium, premiumCosts, () =>
                {
                    _StartProduction(slot, building);
                });
            }
        }

        public void AccelerateProduction(IProductionSlot slot)
        {
            if (slot.Started)
            {
                // Runs only while the slot is started and not yet complete; a missing completion
                // time counts as not complete.
                if (slot.CompletionTime == null || slot.CompletionTime.GetRemainingSeconds() > 0)
                {
                    // A bonus below 1 is clamped to 1, so it can only shorten the duration.
                    var workBonus = Math.Max(1.0f, slot.WorkBonus);
                    var orgDuration = slot.ProductConversion.Duration * slot.Quantity * (1f/workBonus);
                    var completionPrice = slot.ProductConversion.CompletionPrice;
                    var remainingTime = slot.CompletionTime == null ? orgDuration : (float)slot.CompletionTime.GetRemainingSeconds();
                    var quantity = slot.Quantity;
                    var passedTime = orgDuration - remainingTime;
                    // Equals remainingTime / orgDuration; with no completion time it is 1, so the
                    // full price applies.
                    var normProgress = (float) (orgDuration - passedTime) / orgDuration;
                    // Worked example: duration 60, quantity 2 and bonus 2 give orgDuration 60;
                    // with 15 s left, passedTime is 45 and normProgress 0.25, and a completion
                    // price of 10 yields ceil(0.25 * 10 * 2) = 5.
                    var neededsPrice = (uint)Math.Ceiling(normProgress * completionPrice * quantity);

                    var price = new VOPrice
                    {
                        Amount = neededsPrice,
                        Currency = Currency.Premium
                    };
                    var request = new Payment.FinishProductionRequest(price, slot);
                    // The payment and the finished message only happen if the player confirms the
                    // popup.
                    request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_production_content"), (_) =>
                    {
                        _paymentManager.ExecuteRequest(request);
                        _bus.Publish(new ProductionFinishedMessage(this));
                    }, "berateradon");
                }
            }
        }

        public void CancelProduction(IProductionSlot slot, GameEntity building, bool showConfirmation)
        {
            // A started slot with confirmation requested is cancelled from the popup's OK button;
            // every other case cancels at once, including planned slots that have not started.
            if (slot.Started && showConfirmation)
            {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                    Loca.Get("popup_cancel_production_content"), Loca.Get("production_button_abort"),
                    String.Empty, new NotificationButton[]
                    {
                        new NotificationButton(Loca.Get("alert_button_ok"), _ => { CancelProduction(slot, building); })
                    }));
            }
            else
            {
                CancelProduction(slot, building);
            }
        }

        /// <summary>
        /// Action for "produce" tasks: builds a task action for the task's product template and
        /// runs it immediately.
        /// </summary>
        private void CreateTaskAction(ITask task)
        {
            var productTaskAction = new ProductTaskAction(_productManager.GetTemplate(task.TaskParams["product_id"]),
                _bus);
            productTaskAction.Do();
        }

        #region InitializableService implementation

        protected override void DeInitializeSelf()
        {
        }

        /// <summary>
        /// Hooks the slot call's events and entity additions, then loads conversions synchronously
        /// from the product manager's response, which marks this service initialized.
        /// </summary>
        protected override void InitializeSelf()
        {
            _productionService.getProductionSlotsForBuilding.OnComplete += getProductionSlotsForBuilding_OnComplete;
            _productionService.getProductionSlotsForBuilding.OnError += getProductionSlotsForBuilding_OnError;

            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(OnEntitiesAdded));

            GetProductsResponse productsResponse = _productManager.GetProductsResponse();
            getProductConversions_OnComplete(productsResponse.ProductConversions);

            // Clears the conversions on the shared response after taking them; _productConversions
            // keeps its own reference to the list.
            productsResponse.ProductConversions = null;
        }

        #endregion

        /// <summary>
        /// Three outcomes: if a missing product has price 0 it cannot be bought, so an error popup
        /// shows and nothing starts; other missing products lead to a purchase offer wrapping the
        /// start command; with nothing missing the start command runs directly.
        /// </summary>
        private void _StartProduction(IProductionSlot slot, GameEntity building)
        {
            var startProductionCommand = new StartProductionCommand(slot, building);
            var missingProducts = GetMissingProducts(slot.ProductConversion, slot.Quantity);

            if (missingProducts.Any(e => e.Product.Price == 0.0f))
            {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(
                    this,
                    Loca.Get("may_not_buy_product_popup_content"),
                    Loca.Get("may_not_buy_product_popup_title"),
                    "error"
                ));
            }
            else if (missingProducts.Any())
            {
                // Tags the purchase with the working-place type and the conversion id.
                var eventPayload = new Dictionary<string, object> { { "object_type", (WorkingPlaceType.PRODUCTION_SLOT.TypeString) }, { "object_id", slot.ProductConversionId } };
                var buyMissing = new BuyMissingProductsCommand(missingProducts, startProductionCommand, eventPayload);
                buyMissing.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"), Loca.Get("popup_buy_missing_resources_production"),
                    (_) =>
                    {
                        _paymentManager.ExecuteRequest(buyMissing);
                    }, "berateradon");
            }
            else
            {
                startProductionCommand.Execute();
            }
        }

        private void CancelProduction(IProductionSlot slot, GameEntity building)
        {
            // Only planned slots, or started slots not yet finished, are cancelled; finished slots
            // are left alone. The building's production info popup is hidden afterwards.
            if ((slot.Started && (slot.CompletionTime == null || slot.CompletionTime.GetRemainingSeconds() > 0)) || slot.Planned)
            {
                var command = new CancelProductionCommand(slot, building);
                command.Execute();
                _bus.Publish(new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), building, true));
            }
        }

        private IProductionSlot UpdateProductionSlot(JToken slot, bool addIfNotExists = true)
        {
            // Deserializes the slot token into a new value object and clears its Planned flag.
            var voProductionSlot = new VOProductionSlot();
            RemoteServices.Converter.PopulateObject(voProductionSlot, slot.ToString(Newtonsoft.Json.Formatting.None));
            voProductionSlot.Planned = false;
            return null;
        }

        private void getProductConversions_OnError(WebError obj)
        {
            Logger.Log("[Production]Error during getProductConversions: " + obj.message, LogLevel.Error);
        }

        /// <summary>
        /// Resolves each Sources and Results entry's ProductId to its template, so later code can
        /// read entry.Product; the initialized flag is set only once.
        /// </summary>
        private void getProductConversions_OnComplete(List<VOProductConversion> productConversions)
        {
            _productConversions = productConversions;

            _productConversions.ForEach(c =>
            {
                c.Sources.ForEach(entry =>
                {
                    entry.Product = _productManager.GetTemplate(entry.ProductId);
                });
                c.Results.ForEach(entry =>
                {
                    entry.Product = _productManager.GetTemplate(entry.ProductId);
                });
            });

            if (!IsInitialized)
                IsInitializedSelf = true;
        }

        private void getProductionSlots_OnError(WebError error)
        {
            Logger.Log("[Production]Error during getProductionSlots: " + error.message, LogLevel.Error);
        }

        private void getProductionSlotsForBuilding_OnError(WebError obj)
        {
            Logger.Log("[Production]Error during getProductionSlotsForBuilding: " + obj.message, LogLevel.Error);
        }

        /// <summary>
        /// Completion of the per-building slot call; each returned token goes through
        /// UpdateProductionSlot.
        /// </summary>
        private void getProductionSlotsForBuilding_OnComplete(List<JToken> response)
        {
            UpdateProductionSlots(response);
        }

        private void OnEntitiesAdded(EntitiesAddedMessage msg)
        {
            if (!IsInitialized)
            {
                return;
            }
        }

    }
}
