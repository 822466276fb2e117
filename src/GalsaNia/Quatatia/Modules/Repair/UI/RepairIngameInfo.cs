/*
 * Drives the in-game info panel for a building's repair slot, which is the first repair slot in
 * the building's data. Init resolves the user, repair manager, building id and slot, subscribes to
 * repair start and finish messages, and forces a first Refresh. Refresh rebuilds the product list
 * and shows or hides the product area, timer, close, start, finish and buy controls from the
 * slot's Started, Planned, HasAllResources and CompletionTime state. OnTick keeps the time label
 * current, and the public Start, Cancel and Finish methods pass the slot and entity to the repair
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Repair.UI
{
    public class RepairIngameInfo : ResourceIngameInfo
    {
        public Button CloseButton;
        public Image RepairImage;
        
        private IRepairManager _repairManager;
        private VORepairSlot _repairSlot;
        private IUser _user;
        private string _buildingId;
        /// <summary>
        /// Cleared by UpdateProducts when a required product priced 0 is short; Refresh reads it
        /// when showing the buy button.
        /// </summary>
        private bool _buyAllowed;

        public RepairIngameInfo()
        {
        }

        #region GameState

        public override void Init()
        {
            base.Init();
			
            var serviceLocator = ServiceLocator.Instance;
            _user = serviceLocator.GetService<IUserManager>().User;
            AddSubscribtionForCleanup(_messageBus.Subscribe<RepairingStartedMessage>(OnRepairingStarted));
            AddSubscribtionForCleanup(_messageBus.Subscribe<RepairingFinishedMessage>(OnRepairingFinished));
            _repairManager = ServiceLocator.Instance.GetService<IRepairManager>();
            _buildingId = Entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>().Data.building_id;
            _repairSlot = Entity.GetModule<GalsaNia.Quatatia.Park.BuildingDataProvider>().Data.repair_slots.FirstOrDefault();
            _buyAllowed = true;
            
            // Forced so the panel is filled even while its game object is inactive.
            Refresh(true);
        }

        #endregion

        protected override void OnTick()
        {
            base.OnTick();
            UpdateTime();
        }

        protected override void Refresh(bool forceRefresh = false)
        {           
            // _forceShow is true only when the slot is idle, has queued repairings and every
            // needed product is owned, so a slot that is ready to start refreshes even while
            // hidden.
            _forceShow = false;
            
            if (!_repairSlot.Started && _repairSlot.Repairings.Count() > 0 && _repairSlot.HasAllResources)
            {
                _forceShow = true;
            }
            
            if (_forceShow || gameObject.activeSelf || forceRefresh)
            {
                // Runs before the buttons so that _buyAllowed is current when the buy button is
                // toggled below.
                UpdateProducts();
                ProductParent.gameObject.SetActive(!_repairSlot.Started && !_repairSlot.HasAllResources);

                if (TimeArea != null)
                {
                    // The timer shows while the slot is started or planned and the completion time
                    // is unknown or still ahead; for example, 30 remaining seconds shows it and 0
                    // hides it.
                    TimeArea.gameObject.SetActive((_repairSlot.Started || _repairSlot.Planned) && (_repairSlot.CompletionTime == null || _repairSlot.CompletionTime.GetRemainingSeconds() > 0));
                }
                
                if (CloseButton != null)
                {
                    CloseButton.gameObject.SetActive((_repairSlot.Started || _repairSlot.Planned) && (_repairSlot.CompletionTime == null || _repairSlot.CompletionTime.GetRemainingSeconds() > 0));
                }
                
                UpdateTime();
                
                if (StartButton != null)
                {
                    StartButton.gameObject.SetActive(!_repairSlot.Started && _repairSlot.Repairings.Count() > 0 && _repairSlot.HasAllResources);
                }

                if (FinishButton != null)
                {
                    FinishButton.gameObject.SetActive(_repairSlot.Started && (_repairSlot.CompletionTime == null || _repairSlot.CompletionTime.GetRemainingSeconds() > 0));
                }

                if (BuyButton != null)
                {
                    // Buying is offered only for a planned, not yet started slot that lacks
                    // resources, and not when a short product has price 0.
                    BuyButton.gameObject.SetActive(!_repairSlot.Started && _repairSlot.Planned && !_repairSlot.HasAllResources && _buyAllowed);
                }
            }
        }

        protected void UpdateProducts()
        {
            var products = new List<ProductUserCount>();
            _buyAllowed = true;
            
            // Once the slot has started, no product rows are listed, but the food total below
            // still sums NeededFood over all queued repairings.
            if (_repairSlot.Repairings.Count() > 0 && !_repairSlot.Started)
            {
                var requiredProducts = _repairSlot.GetRequiredProducts();
                foreach (var prod in requiredProducts)
                {
                    var productCount = _productManager.GetProductCount(prod.Product.Id);
                    // A product priced 0 cannot be bought, so a shortfall of it disables buying.
                    // _buyAllowed is reset to true at the start of each product update.
                    if (prod.Product.Price == 0 && productCount < prod.Count)
                    {
                        _buyAllowed = false;
                    }
                    
                    products.Add(new ProductUserCount
                    {
                        Product = prod.Product,
                        Count = prod.Count,
                        UserCount = productCount
                    });
                }
            }
            
            SetDataWithFood(products, _repairSlot.Repairings.Sum(r => r.NeededFood));
            
            RepairImage.sprite = IconUtils.GetIcon("buildings/" + _buildingId);
        }

        private void UpdateTime()
        {
            if (TimeLabel != null)
            {
                if (_repairSlot.Started || _repairSlot.Planned)
                {
                    TimeLabel.text = _repairSlot.CompletionTime != null ? DateUtils.timeSpanString(_repairSlot.CompletionTime.GetRemainingSeconds(), false) : string.Empty;
                }
            }

            // When a started repair's remaining time reaches 0 or below, the ready-to-start
            // forcing is dropped.
            if (_repairSlot.Started && _repairSlot.CompletionTime != null && _repairSlot.CompletionTime.GetRemainingSeconds() <= 0)
            {
                _forceShow = false;
            }
        }

        private void OnRepairingStarted(RepairingStartedMessage msg)
        {
            // Compares by reference, so only messages for this panel's own slot trigger a refresh.
            if (msg.Slot == _repairSlot)
            {
                Refresh();
            }
        }

        private void OnRepairingFinished(RepairingFinishedMessage msg)
        {
            // Hides this entity's repair info for any finished repair message, without comparing
            // the slot.
            _messageBus.Publish(new Info.HideIngameInfoMessage(this, typeof(RepairIngameInfo), Entity, true));
        }

        public void StartRepairing()
        {
            // Start is requested only when at least one repairing is queued.
            if (_repairSlot.Repairings.Count() > 0)
            {
                _repairManager.StartRepairing(_repairSlot, Entity);
            }
        }

        public void CancelRepairing()
        {
            _repairManager.CancelRepairing(_repairSlot, Entity, true);
        }

        public void FinishRepairing()
        {
            _repairManager.AccelerateRepairing(_repairSlot);
        }
    }
}
