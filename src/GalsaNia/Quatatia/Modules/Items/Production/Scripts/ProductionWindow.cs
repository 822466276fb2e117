/*
 * Runs a building's production window. It switches between the product selection list and the
 * upgrade view and handles the player's production actions on the building's first production
 * slot. Init reads the window action's building data, subscribes to production finished and
 * canceled messages, and records whether an upgrade is underway. LateInit then chooses which view
 * to show. Show toggles the two child views and refreshes the visible one. The button handlers
 * plan, start, collect, cancel or accelerate production through a command or the production
 * manager, and several of them close the window afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
    /** @ingroup Production_Scripts
     * Window for producing in buildings.
     */
    public class ProductionWindow : BaseWindow<ProductionWindowAction>
    {
        public Text Title;

        public ProductSelectionView ProductSelection;
        public UpgradeView UpgradeView;
        public Button UpgradeButton;
        public Image BuildingImage;

        private IProductionManager _manager;
        private ILocalization _loca;
        private IProductManager _productManager;
        private IPaymentManager _paymentManager;

        private bool _upgrading;
        private VOProductionSlot _slot;
        private IProductionManager _productionManager;

        protected override void Init()
        {
            base.Init();

            // Both subscriptions rebuild the selection list so lock and slot state follow
            // production changes; they are registered for cleanup together with the window.
            AddSubscribtionForCleanup(_bus.Subscribe<ProductionFinishedMessage>(OnProductionFinished));
            AddSubscribtionForCleanup(_bus.Subscribe<ProductionCanceledMessage>(OnProductionCanceled));

            if (Title != null)
            {
                // The key is built from the template id: an id x gives the key building_x_name.
                Title.text = _loca.GetString(string.Format("building_{0}_name", (string)_windowAction.BuildingData.Template.id));
            }
                
            if (UpgradeButton != null)
                UpgradeButton.gameObject.SetActive(true);

            // A null upgrade list counts as not upgrading; a single planned or started upgrade is
            // enough to send LateInit to the upgrade view.
            _upgrading = _windowAction.BuildingData.Data.Upgrades != null && _windowAction.BuildingData.Data.Upgrades.Any(upgrade => upgrade.Planned || upgrade.Started);
            // Only the first slot is used, and every handler below reads and acts on it.
            _slot = _windowAction.BuildingData.Data.production_slots.FirstOrDefault();
            BuildingImage.sprite = IconUtils.GetIcon(string.Format("buildings/{0}", _windowAction.BuildingData.Template.id));
        }


        protected override void LateInit()
        {
            // This visibility is provisional: the selection branch below sets the button again,
            // based only on whether the module exists.
            if (_windowAction.BuildingData.Owner.HasModule<UpgradeModule>() && _windowAction.BuildingData.Owner.GetModule<UpgradeModule>().Active)
            {
                UpgradeButton.gameObject.SetActive(false);
            }
            else
            {
                UpgradeButton.gameObject.SetActive(true);
            }

            var hasUpgradeModule = _windowAction.BuildingData.Owner.HasModule<UpgradeModule>();
            // The upgrade view is chosen when an upgrade is already underway, or when the caller
            // asked for it and the slot is neither started nor planned. Otherwise the selection
            // list is shown.
            if (_upgrading || (_windowAction.WindowState == ProductionWindowState.Upgrade && !_slot.Started && !_slot.Planned))
            {
                Show(ProductionWindowState.Upgrade);
            }
            else
            {
                Show(ProductionWindowState.Selection);
                // Focusing happens after Show because Show refreshes the list that the jump
                // searches.
                if (_windowAction.SelectedProductConversion != null)
                    ProductSelection.FocusProduction(_windowAction.SelectedProductConversion);

                if (hasUpgradeModule && !_slot.Started && !_slot.Planned)
                    ShowUpgradebaleEffect();

                if (UpgradeButton != null)
                    UpgradeButton.gameObject.SetActive(hasUpgradeModule);
            }
            
            base.LateInit();
            
            // Tutorial providers are asked to refresh only after the base late init has run.
            if (_serviceLocator.GetService<ITutorialManager>().InTutorial)
            {
                _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
            }
        }

        private void Show(ProductionWindowState windowState)
        {
            switch (windowState)
            {
                case ProductionWindowState.Selection:
                    ProductSelection.gameObject.SetActive(true);
                    UpgradeView.gameObject.SetActive(false);

                    ProductSelection.Refresh(_windowAction.BuildingData, _slot);
                    break;
                case ProductionWindowState.Upgrade:
                    // A conversion id in any slot marks the upgrade as blocked by production.
                    bool slotlocked = _windowAction.BuildingData.Data.production_slots.Any(slot => slot.ProductConversionId != null);
                    
                    ProductSelection.gameObject.SetActive(false);
                    UpgradeView.gameObject.SetActive(true);
                    UpgradeView.BuildingId = _windowAction.BuildingData.Data.building_id;
                    UpgradeView.SetModule(_windowAction.BuildingData.Owner.GetModule<UpgradeModule>());
                    UpgradeView.SetLockedReason(slotlocked ? UpgradeView.LockedReason.Production : UpgradeView.LockedReason.None);
                    UpgradeView.Refresh();
                    break;
            }
        }

        protected override void registerServices()
        {
            base.registerServices();

            _manager = _serviceLocator.GetService<IProductionManager>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _productionManager = _serviceLocator.GetService<IProductionManager>();
        }

        public void ShowUpgradebaleEffect()
        {
            // Binds and refreshes the upgrade view without activating it, so its state is current
            // even while the selection list is shown.
            UpgradeModule module = _windowAction.BuildingData.Owner.GetModule<UpgradeModule>();
            UpgradeView.SetModule(module);
            UpgradeView.Refresh();
        }

        public void OnProductionChosen(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var production = vm as ProductionViewModel;
            // Planning needs a producible conversion, a positive quantity and an empty slot; if
            // any check fails, the click does nothing and the window stays open.
            if (production != null && production.Production.ProductConversion != null && production.Production.MayProduce && production.Quantity > 0 && _slot.ProductConversion == null)
            {
                if (production.Production.ProductConversion.Id != null)
                {
                    PlanProductionCommand planCommand = new PlanProductionCommand(_slot, production.Production.ProductConversion, _windowAction.BuildingData, production.Quantity);
                    planCommand.Execute();
                    OnCloseClicked();
                }
            }
        }

        public void OnCollectProduction(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var production = vm as ProductionViewModel;
            List<Products.ProductCount> to = new List<Products.ProductCount>();
            // Each result entry's listed Quantity is used as is, and the list serves only the
            // warehouse space check below.
            foreach (var entry in _slot.ProductConversion.ProductResults)
            {
                to.Add(new Products.ProductCount
                    {
                        Product = entry.Product,
                        Count = entry.Quantity
                    });
            }
            // Collecting needs a completion time that has passed and warehouse room for all
            // results; otherwise the click is ignored.
            if (_slot.CompletionTime != null && _slot.CompletionTime.GetRemainingSeconds() <= 0 && _productManager.HasWarehouseSpace(to))
            {
                _windowAction.BuildingData.Owner.GetModule<ProductionEntityModule>().Collect(_slot.Id);
                OnCloseClicked();
                float columnF, rowF;
                // The camera target is the barycenter of the building's cells, truncated to whole
                // indices: a barycenter of 3.7, 2.2 becomes cell 3, 2.
                _windowAction.BuildingData.Owner.Spatial.OccupiedCells.CalcBarycenter(out columnF, out rowF);
                _bus.Publish(new FocusMessage(Core.Game.Cell.GetCell((int)columnF, (int)rowF, 0), this, true));
            }
        }

        public void OnStartProduction(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var production = vm as ProductionViewModel;

            // Starting is skipped when no conversion is planned, but the window closes either way.
            if (_slot.ProductConversion != null)
            {

                _productionManager.StartProduction(_slot, _windowAction.BuildingData.Owner);
            }

            OnCloseClicked();
        }

        public void OnCancelProduction(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var production = vm as ProductionViewModel;
            _productionManager.CancelProduction(_slot, _windowAction.BuildingData.Owner, true);
        }
        
        public void OnAccelerateProduction(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var production = vm as ProductionViewModel;
            _productionManager.AccelerateProduction(_slot);
        }

        public void OnToggleUpgradeWindow()
        {
            // The toggle falls back to selection when the upgrade view is showing or the building
            // has no upgrade module, so a building without the module never reaches the upgrade
            // view this way.
            if (UpgradeView.gameObject.activeInHierarchy || !_windowAction.BuildingData.Owner.HasModule<UpgradeModule>())
            {
                Show(ProductionWindowState.Selection);
            }
            else
            {
                Show(ProductionWindowState.Upgrade);
            }
        }

        private void OnProductionFinished(ProductionFinishedMessage msg)
        {
            // Rebuilds the list with the same slot so the entries reflect the finished production.
            ProductSelection.Refresh(_windowAction.BuildingData, _slot);
        }

        private void OnProductionCanceled(ProductionCanceledMessage msg)
        {
            ProductSelection.Refresh(_windowAction.BuildingData, _slot);
        }

        
    }
}
