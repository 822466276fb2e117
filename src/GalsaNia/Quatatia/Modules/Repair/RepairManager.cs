/*
 * Holds the repairing templates and runs the actions that start, accelerate and cancel repairs on
 * a slot. During late initialization it takes the repairing list from the product manager's
 * products response, links each source entry to its product template, and marks itself
 * initialized. Lookups find repairings by equipment product, by id, or by building template.
 * Starting a repair first validates any premium-currency cost, then either buys missing products
 * after a confirmation popup or runs StartRepairingCommand directly. Acceleration and cancellation
 * check the slot's start and completion state, then go through a payment request or
 * CancelRepairingCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Repair.Commands;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Quatatia.Modules.Repair.UI;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Repair
{
    public class RepairManager : InitializableService, IRepairManager
    {
        private readonly IProductManager _productManager;
        private readonly IPaymentManager _paymentManager;

        /// <summary>
        /// Null until InitializeSelf runs, so calling any lookup before initialization throws.
        /// </summary>
        private List<VORepairing> _repairings;

        public RepairManager(IMessageBus messageBus, IProductManager productManager, IPaymentManager paymentManager) : base(messageBus)
        {
            _productManager = productManager;
            _paymentManager = paymentManager;
        }

        #region InitializableService impl

        public override int PriorityNum { get { return 3; } }
        public override InitPriority Priority { get { return InitPriority.Late; } }

        /// <summary>
        /// The product manager must be initialized first, because InitializeSelf reads its products
        /// response and resolves templates through it.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                return new IProductManager[] { _productManager };
            }
        }

        protected override void InitializeSelf()
        {
            var getProductsResponse = _productManager.GetProductsResponse();
            getRepairings_OnComplete(getProductsResponse.Repairings);
            // Only the response's field is cleared; _repairings keeps its own reference to the
            // same list.
            getProductsResponse.Repairings = null;//Memory optimization
        }

        #endregion

        #region IRepairManager impl

        public void AccelerateRepairing(IRepairSlot slot)
        {
            if (slot.Started)
            {
                // Only a started slot that has no completion time yet, or still has time
                // remaining, can be accelerated.
                if (slot.CompletionTime == null || slot.CompletionTime.GetRemainingSeconds() > 0)
                {
                    var totalDuration = slot.Repairings.Sum(r => r.Duration);
                    // Elapsed time is the total duration minus the remaining seconds, clamped at
                    // zero: repairings of 200 s and 400 s give 600 s, and 150 s remaining gives
                    // 450 s elapsed; 700 s remaining gives 0, and so does a missing completion
                    // time.
                    var elapsedSeconds = slot.CompletionTime == null
                        ? 0
                        : Math.Max(totalDuration - (int)slot.CompletionTime.GetRemainingSeconds(), 0);
                    // The payment manager prices the rest of the repair from the summed completion
                    // prices, the elapsed seconds and the total duration; the slot then turns that
                    // price into its accelerate price.
                    var completionPrice = _paymentManager.GetCompletionPrice(slot.Repairings.Sum(r => r.CompletionPrice), elapsedSeconds, totalDuration, 1);
                    var acceleratePrice = slot.GetAcceleratePrice(completionPrice);
                    var request = new FinishRepairingRequest(acceleratePrice, slot);
                    // Nothing is charged until the player confirms; the confirm callback executes
                    // the request and then publishes RepairingFinishedMessage.
                    request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_production_content"), (_) =>
                    {
                        _paymentManager.ExecuteRequest(request);
                        _bus.Publish(new RepairingFinishedMessage(this));
                    }, "berateradon", null, false);
                }
            }
        }

        public void CancelRepairing(IRepairSlot slot, GameEntity building, bool showConfirmation)
        {
            // Only a started slot asks for confirmation; a slot that is only planned is cancelled
            // straight away even when showConfirmation is true.
            if (slot.Started && showConfirmation)
            {
                _bus.Publish<ShowPopupMessage>(
                    new ShowTextMessage(this, Loca.Get("popup_cancel_production_content"),
                                        Loca.Get("production_button_abort"), string.Empty,
                                        new[]
                                        {
                                            new NotificationButton(Loca.Get("alert_button_ok"),
                                                                   (_) =>
                                                                   {
                                                                       // The OK button calls the two-argument overload,
                                                                       // which checks the slot's state again at the moment
                                                                       // the player confirms.
                                                                       CancelRepairing(
                                                                           slot, building);
                                                                   })
                                        }, false, null));
            }
            else
            {
                CancelRepairing(slot, building);
            }
        }
        
        public void CancelRepairing(IRepairSlot slot, GameEntity building)
        {
            // A slot can be cancelled while it is planned, or while it is started and not yet
            // complete; a finished slot is left for the finish pin.
            if (((slot.Started && (slot.CompletionTime == null || slot.CompletionTime.GetRemainingSeconds() > 0)) || slot.Planned))
            {
                var cmd = new CancelRepairingCommand(slot, building);
                cmd.Execute();
                
                _bus.Publish(new HideIngameInfoMessage(this, typeof(RepairIngameInfo), building, true));
            }
        }

        /// <summary>
        /// Matches the template's id against each repairing's EquipmentId and returns the first
        /// match; throws when there is none.
        /// </summary>
        public IRepairing GetRepairing(IProductTemplate template)
        {
            var repairing = _repairings.FirstOrDefault(r => r.EquipmentId == template.Id.Value);

            if (repairing == null)
            {
                throw new Exception("no repairing found for product: " + template.Id);
            }

            return repairing;
        }

        /// <summary>
        /// Matches by repairing id and returns the first match; throws when there is none.
        /// </summary>
        public IRepairing GetRepairing(string repairingId)
        {
            var repairing = _repairings.FirstOrDefault(r => r.Id.Value == repairingId);

            if (repairing == null)
            {
                throw new Exception("no repairing found with Id: " + repairingId);
            }

            return repairing;
        }

        /// <summary>
        /// Returns a lazy filter over the loaded repairings; it is empty when no repairing belongs
        /// to the building template.
        /// </summary>
        public IEnumerable<IRepairing> GetRepairingsForBuilding(string buildingTemplateId)
        {
            return _repairings.Where(r => r.BuildingId == buildingTemplateId).Cast<IRepairing>();
        }

        public void StartRepairing(IRepairSlot slot, GameEntity building)
        {
            // A slot with no repairings is ignored.
            if (slot.Repairings.Count() > 0)
            {
                var repairingPremiumSources = new List<IRepairingEntry>();
                foreach (var repairing in slot.Repairings)
                {
	                // Collects every source, across all repairings, that costs the premium
	                // currency.
	                repairingPremiumSources.AddRange(repairing.ProductSources.Where(s => s.Product.Id == ProductManager.PRODUCT_CURRENCY_PREMIUM));
	            }

				var hasPremiumResource = repairingPremiumSources.Any();
				// The premium cost is the sum of those quantities, for example 5 and 3 give 8; it
				// is 0 when no source uses the premium currency.
				var premiumResourceAmount = (uint)(hasPremiumResource ? repairingPremiumSources.Sum(r => r.Quantity) : 0);

				// _StartRepairing is handed to ValidatePremiumResource as the continuation instead
				// of being called directly.
				_productManager.ValidatePremiumResource(
				    "repair",
				    hasPremiumResource,
				    premiumResourceAmount,
				    () => this._StartRepairing(slot, building)
				);
            }
        }
        private void _StartRepairing(IRepairSlot slot, GameEntity building)
        {
			var cmd = new StartRepairingCommand(slot, building);
            var missingProducts = GetMissingProducts(slot);

            // A missing product priced at 0 blocks the start with an error popup, and the start
            // command is not run.
            if (missingProducts.Any(e => e.Product.Price == 0f))
            {
                _bus.Publish<ShowPopupMessage>(
                    new ShowTextMessage(this,
                                        Loca.Get("may_not_buy_product_popup_content"),
                                        Loca.Get("may_not_buy_product_popup_title"), "error",
                                        null, false, null));
            }
            else if (missingProducts.Any())
            {
             // These fields identify the slot as a repair-slot working place with its repairing id
             // for the purchase command.
             var fields = new Dictionary<string, object>
                    {
                        { "object_type", WorkingPlaceType.REPAIR_SLOT.TypeString },
                        { "object_id", slot.RepairingId },
                    };

                // The start command is handed to the purchase command, and the purchase request
                // runs only after the player confirms the popup.
                var buyMissing = new GalsaNia.Quatatia.Modules.Items.Products.Commands.BuyMissingProductsCommand(missingProducts, cmd, fields);
                buyMissing.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"), Loca.Get("popup_buy_missing_resources_production"), (_) =>
                {
                    _paymentManager.ExecuteRequest(buyMissing);
                }, "berateradon", null, false);
            }
            else
            {
                // When nothing is missing, the repair starts at once.
                cmd.Execute();
            }
            
        }

        public IEnumerable<ProductCount> GetMissingProducts(IRepairSlot slot)
        {
            // Copies each required product into a new ProductCount, then asks the product manager
            // which of them are not in stock.
            var products = slot.GetRequiredProducts();
            var missingProducts = new List<ProductCount>();
            foreach (var p in products)
            {
                missingProducts.Add(new ProductCount()
                {
                    Product = p.Product,
                    Count = p.Count
                });
            }
            return _productManager.GetMissingProducts(missingProducts);
        }

        #endregion

        protected override void DeInitializeSelf()
        {

        }

        private void getProductConversions_OnError(WebError obj)
        {
            Core.Utils.Logger.Log("[Production]Error during getProductConversions: " + obj.message, Core.Utils.LogLevel.Error);
        }

        /// <summary>
        /// Stores the list and resolves each source entry's Product from its ProductId; the
        /// initialized flag is set only on the first call.
        /// </summary>
        private void getRepairings_OnComplete(List<VORepairing> response)
        {
            _repairings = response;
            _repairings.ForEach(r =>
            {
                r.Sources.ForEach(entry =>
                {
                    entry.Product = _productManager.GetTemplate(entry.ProductId);
                });
            });

            if (!IsInitialized)
            {
                IsInitializedSelf = true;
            }
        }
    }
}
