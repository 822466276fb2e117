/*
 * Turns a ripe field's seed into stored products and returns the field to its empty state.
 * ExecuteCommand derives the amount of each product from the seed's harvest results and frees the
 * assigned employees. It then clears the seed and its timer, plays a collect effect for each
 * product and publishes a state change. AddTransferData packs the field id, the work times and the
 * product changes. OnCommandAdded adds the same product changes to stock and to statistics. Both
 * read fields that only ExecuteCommand assigns, so they depend on it having run first.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agriculture.Commands
{
    public class HarvestFieldCommand : AbstractCommand
    {
        public override string CommandName
        {
            get
            {
                return "harvestField";
            }
        }

        public HarvestFieldCommand(FieldDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            // Requires a planted seed: with no current seed CurrentProduct is null and this call
            // throws.
            ISeedInfo currentSeed = ((IExtensionDataProvider)(_dataProvider.CurrentProduct)).GetExtensionData<ISeedInfo>();

            //gather resources
            _changedProducts = new List<ProductChanged>();
            // One ProductChanged per harvest result; results for the same product id are not
            // merged.
            foreach (var harvestResult in currentSeed.HarvestResults)
            {
                // Same formula as FieldDataProvider.HasWarehouseSpaceForCurrentDrop, so the space
                // check covers exactly what is harvested. Example: Quantity 2.5, NeededSeedAmount
                // 4, DropBonus 1 and factor 1 give 10. Mathf.RoundToInt rounds halves to even, so
                // an exact 2.5 becomes 2.
                _changedProducts.Add(new ProductChanged {
                    ProductId = harvestResult.ProductId,
                    Amount = Mathf.RoundToInt(harvestResult.Quantity * _dataProvider.Template.NeededSeedAmount * _dataProvider.DropBonus * Employees.WorkingOptions.WorkingOption.GetFactor(_dataProvider.WorkingPlaceData.WorkingOption))
                });
            }

            // free workers
            var assignements = _dataProvider.Owner.GetModule<Employees.WorkingPlaceAssignmentModule>();
            // The returned work times are kept so that AddTransferData can send them.
            _workTimes = _employeeManager.UnassignAll(assignements.CurrentAssignedEmployees);

            // reset grow data
            _dataProvider.Data.CompletionTime = null;
            // With both values null, the field reads as empty: UpdateSeedState picks "empty",
            // HasJob returns None and Removable becomes true.
            _dataProvider.Data.CurrentSeed = null;

            // Runs after the reset without harm, because it reads only _changedProducts and the
            // owner's cell and not the seed.
            ShowHarvestedText();
            _messageBus.Publish(new Core.Messages.EntityStateChangedMessage(this, _dataProvider.Owner));
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            // Keys and values are added with Add, so a dictionary that already holds any of these
            // keys throws.
            data.Add("instance_id", _dataProvider.Id);
            data.Add("work_times", _workTimes);
            data.Add("products_changed", _changedProducts);
        }

        private void ShowHarvestedText()
        {
            foreach (ProductChanged product in _changedProducts)
            {
                IProductTemplate productTemplate = _productManager.GetTemplate(product.ProductId);
                // Uses the first category of the product, so every harvested product's template
                // needs at least one category.
                Vector3 dropPos = WarehouseWidget.GET_DROP_POSITION(productTemplate.Categories[0]);

                // The field's grid cell is placed in world space as (X, 0, -Y), with Y negated,
                // before it is converted to UI coordinates.
                var screenPosition = WorldGUIUtils.World2UIPosition(new Vector3(_dataProvider.Owner.Spatial.Cell.X, 0f, -_dataProvider.Owner.Spatial.Cell.Y), "UI - Infos/Pins");
                var collectEffectData = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(product.ProductId)), screenPosition, dropPos, product.Amount);

                _messageBus.Publish(new EffectMessage(this, collectEffectData));
            }
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();
            // Applies the amounts from ExecuteCommand to stock; if this ran before ExecuteCommand,
            // _changedProducts would still be null.
            _productManager.UpdateProducts(new ProductsChanged {ProductsChange = _changedProducts});
            foreach (ProductChanged product in _changedProducts)
            {
                // The statistic key is the product id plus "_collected", incremented by the
                // harvested amount.
                ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(product.ProductId + "_collected", product.Amount);
            }
        }

        private FieldDataProvider _dataProvider;
        private List<ProductChanged> _changedProducts;
        /// <summary>
        /// Set from UnassignAll in ExecuteCommand and sent under "work_times".
        /// </summary>
        private IEnumerable<Employees.EmployeeWorkTime> _workTimes;
    }
}
