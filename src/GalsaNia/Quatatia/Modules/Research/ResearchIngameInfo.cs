/*
 * Drives an in-game info panel for the first research slot in a building's data. Init resolves the
 * slot and the research and user services, subscribes to research-started messages, then forces
 * one Refresh. Refresh uses the slot's Planned and Started flags and the user's product counts to
 * decide whether the product list and the start, buy, finish and close buttons show. OnTick keeps
 * the time area and label current. A started message for this same slot triggers an unforced
 * Refresh, which redraws only when the panel is active or must be forced visible.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Research {
    public class ResearchIngameInfo : ResourceIngameInfo {

        public Button CloseButton;

        private VOResearchSlot _slot;
        private ResearchSlotModule _researchModule;
        private IResearchManager _researchManager;
        private IUser _user;

        public override void Init() {
            base.Init();
            _researchModule = Entity.GetModule<ResearchSlotModule>();
            // Only the first research slot is used; any further slots in the building data are
            // ignored.
            _slot = Entity.GetModule<BuildingDataProvider>().Data.research_slots.FirstOrDefault();
            _researchManager = ServiceLocator.Instance.GetService<IResearchManager>();
            _user = ServiceLocator.Instance.GetService<IUserManager>().User;

            // Only a started message for this panel's own slot leads to a redraw, as checked in
            // OnResearchStarted.
            AddSubscribtionForCleanup(_messageBus.Subscribe<ResearchStartedMessage>(OnResearchStarted));

            Refresh(true);
        }

        public void OnCancelResearch() {
            _researchManager.CancelResearch(_slot, Entity, true);
        }

        protected override void Refresh(bool forceRefresh = false) {
            // Recomputed on every call, so a stale true never lingers. The panel is forced visible
            // only while the slot is planned, not started, and every needed product is in stock:
            // holding 5 of 5 qualifies, holding 4 does not.
            _forceShow = false;
            if (!_slot.Started && _slot.Planned && _slot.Research.ProductSources.All(e=> _productManager.GetProductCount(e.Product.Id) >= e.Quantity)) {
                _forceShow = true;
            }

            if (_forceShow || gameObject.activeSelf || forceRefresh) {
                var productList = new List<ProductUserCount>();
                // Stays true unless some short product has Price 0. For example, Quantity 5 with 3
                // held at Price 0 hides the buy button below even though items are missing.
                bool hasBackupCurrency = true;
                // Products are listed only for a planned, unstarted slot, so a running or idle
                // slot passes an empty list.
                if (!_slot.Started && _slot.Planned) {
                    foreach (IProductConversionEntry entry in _slot.Research.ProductSources) {
                        int count = _productManager.GetProductCount(entry.Product.Id);
                        if(entry.Product.Price == 0 && count < entry.Quantity) {
                            hasBackupCurrency = false;
                        }
                        productList.Add(new ProductUserCount {
                            Product = entry.Product,
                            Count = entry.Quantity,
                            UserCount = count
                        });
                    }
                }
				SetDataWithFood(productList, _slot.Research != null ? _slot.Research.NeededFood : default);
                ProductParent.gameObject.SetActive(!_slot.Started && _slot.Planned && _slot.Research.ProductSources.Any(e=> _productManager.GetProductCount(e.Product.Id) < e.Quantity));
                if (StartButton!=null) {
                    StartButton.gameObject.SetActive(!_slot.Started && _slot.Planned && _slot.Research.ProductSources.All(e=> _productManager.GetProductCount(e.Product.Id) >= e.Quantity));
                }
                if (BuyButton!=null) {
                    BuyButton.gameObject.SetActive(!_slot.Started && _slot.Planned && _slot.Research.ProductSources.Any(e=> _productManager.GetProductCount(e.Product.Id) < e.Quantity) && hasBackupCurrency);
                }
                if (FinishButton!=null) {
                    FinishButton.gameObject.SetActive(false);
                }
                if (CloseButton!=null) {
                    // Close is offered while the slot is planned or started and either has no
                    // completion time yet or still has seconds left.
                    CloseButton.gameObject.SetActive((_slot.Started || _slot.Planned) && (_slot.CompletionTime == null || _slot.CompletionTime.GetRemainingSeconds() > 0));
                }
                // Called here as well as on every tick, so the time area is correct immediately
                // after a redraw.
                UpdateTime();
                if (Icon != null) {
                    Icon.gameObject.SetActive(_slot.Research != null);
                    if (_slot.Research != null) {
                        Icon.sprite = VOResearch.GetIcon(_slot.Research.Id);    
                    }
                }
            }
		}

		protected override void OnTick() {
			base.OnTick ();
			UpdateTime ();
		}

		private void UpdateTime() {
			if (TimeArea != null) {
                TimeArea.gameObject.SetActive((_slot.Planned || _slot.Started) && (_slot.CompletionTime == null || _slot.CompletionTime.GetRemainingSeconds() > 0));
            }

			if (TimeLabel != null) {
				if (_slot.Planned || _slot.Started) {
					TimeLabel.text = _slot.CompletionTime != null ? DateUtils.timeSpanString(_slot.CompletionTime.GetRemainingSeconds(), false) : string.Empty;
				}
            }

			// Once a started slot's remaining seconds reach zero, the forced visibility is
			// dropped.
			if (_slot.Started && (_slot.CompletionTime != null) && _slot.CompletionTime.GetRemainingSeconds() <= 0) {
				_forceShow = false;
            }
        }

        public void StartResearch() {
            _researchManager.StartResearch(_slot, Entity);
        }

        private void OnResearchStarted(ResearchStartedMessage msg) {
            if (msg.Slot == _slot) {
                Refresh();
            }
        }
    }
}
