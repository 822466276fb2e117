/*
 * Builds the scrolling list of product conversions a building can run and ties each entry to the
 * selected production slot. Refresh asks the production manager for the building's conversions and
 * drops inactive ones. It then works out each one's lock state and lock message and hands the list
 * to a swipe-list provider, which OnAwake creates once. The provider calls UpdateSlot and
 * ResetSlot as item views are filled or cleared. FocusProduction stores a target that FindData
 * compares against while the provider scrolls, so it can only find items after Refresh has loaded
 * data.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.EvoLevel;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts 
{
    /**
     * @ingroup Production_Scripts
     * Selects a certain product conversion to produce it. 
     */
    public class ProductSelectionView : ViewModelBehavior
    {
        public SwipeListConfig SwipeListConfig;

        SwipeListContentProvider<ProductionViewModel, ProductSelection> _pageContentProvider;
        private BuildingDataProvider _buildingData;
        private IProductionManager _productionManager;
        private IEnumerable<IProductConversion> _conversions;
        private IProductManager _productManager;
        private IProductionSlot _selectedSlot;

        private IProductConversion _focusedConversion;

        private IEvoLevelProvider _evoLevelProvider;

        public override void OnAwake()
        {
            base.OnAwake();

            // The provider is created only once, so repeated awakes keep the same provider and its
            // delegates.
            if (_pageContentProvider == null)
                _pageContentProvider = new SwipeListContentProvider<ProductionViewModel, ProductSelection>(SwipeListConfig){UpdateDelegate = UpdateSlot, ResetDelegate = ResetSlot};
        }

        protected override void registerServices()
        {
            base.registerServices();
            // Refresh depends on these services, so they must be resolved before it runs.
            _productionManager = _serviceLocator.GetService<IProductionManager>();
            _productManager = _serviceLocator.GetService<Products.IProductManager>();
            _evoLevelProvider = _serviceLocator.GetService<IEvoLevelProvider>();
        }

        public void Refresh(BuildingDataProvider buildingData, IProductionSlot selectedSlot)
        {
            _buildingData = buildingData;
            _selectedSlot = selectedSlot;
            // OrderBy is stable, so the second sort makes Evolevel the main key and Duration the
            // tie-breaker: level 2 conversions lasting 60 and 30 come out as 30, 60. The query is
            // deferred and runs when the loop below enumerates it.
            _conversions = _productionManager.GetProductConversionsForBuilding(_buildingData.Template.id).OrderBy(e => e.Duration).OrderBy(e => e.Evolevel);

            List<ProductSelection> conversions = new List<ProductSelection>();

            // This may be null; a building without the upgrade module then skips the stage check,
            // both in the Unlocked flag and in the lock text.
            UpgradeModule upgradeModule = buildingData.Owner.GetModule<UpgradeModule>();

            foreach (var conversion in _conversions)
            {
                if(conversion.InActive)
                    continue;

                ProductSelection poop = new ProductSelection
                {
                    ProductConversion = conversion,
                    ProductManager = _productManager,
                    LockInfoText = GetLockedInfoText(upgradeModule, conversion),
                    Unlocked = _evoLevelProvider.EvoLevel.Level >= conversion.Evolevel && (upgradeModule == null || upgradeModule.CurrentStage >= conversion.UpgradeStage),
                };

                // Time-challenge conversions go to the front, and each Insert at 0 pushes earlier
                // ones back: challenges A then B end up as B, A before the rest.
                if (conversion.TimeChallengeId != null)
                    conversions.Insert(0, poop);
                else
                    conversions.Add(poop);
            }

            _pageContentProvider.UpdateData(conversions);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        private string GetLockedInfoText(UpgradeModule upgradeModule, IProductConversion conversion)
        {
            string lockedInfoText = string.Empty;
            // The evo level check comes first, so a conversion locked by both level and stage
            // shows only the evo message; an unlocked conversion yields an empty string.
            if (_evoLevelProvider.EvoLevel.Level < conversion.Evolevel)
            {
                lockedInfoText = string.Format("{0} {1}", Loca.Get("construction_plan_needs_evo"), conversion.Evolevel);
            }
            else if(upgradeModule != null && upgradeModule.CurrentStage < conversion.UpgradeStage)
            {
                // The stage is shown one higher than stored, so UpgradeStage 2 reads as 3.
                lockedInfoText = string.Format("{0} {1}", Loca.Get("production_needs_upgrade"), conversion.UpgradeStage + 1);
            }

            return lockedInfoText;
        }

        public void FocusProduction(IProductConversion productConversion)
        {
            _focusedConversion = productConversion;

            // The field must be set before JumpToItem, because FindData reads it for each entry
            // the provider checks.
            _pageContentProvider.JumpToItem(FindData);
        }

        public bool FindData(ProductSelection data)
        {
            bool ret = data.ProductConversion.Id == _focusedConversion.Id;

            return ret;
        }

        private void UpdateSlot(ProductionViewModel vm, ProductSelection data, int index)
        {
            // Every item view gets the same slot, the one passed to the last Refresh.
            vm.SelectedSlot = _selectedSlot;
            vm.Production = data;
        }

        private void ResetSlot(ProductionViewModel vm, int index)
        {
            vm.Production = null;
        }
    }
}
