/*
 * Collects an animal's products. ExecuteCommand refills hunger, works out one amount per collect
 * result, unassigns the employees of this collect working place and clears the completion time,
 * then plays a fly-to-warehouse effect for each product. AddTransferData sends the animal id, the
 * returned work times and the product changes under the name collectAnimalProducts. OnCommandAdded
 * applies those changes to the product stock and raises a collected statistic per product.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class CollectAnimalProductsCommand : AbstractCommand
    {
        private readonly AnimalCollectModule _collectModule;
        private IEnumerable<EmployeeWorkTime> _workTimes;
        private List<ProductChanged> _changedProducts;

        public CollectAnimalProductsCommand(AnimalCollectModule collectModule)
        {
            _collectModule = collectModule;
            _changedProducts = new List<ProductChanged>();
        }

        protected override void ExecuteCommand()
        {
            // Full hunger restarts the cycle: AnimalCollectModule.HasJob refuses work until hunger
            // drops to zero again.
            _collectModule.Animal.Data.HungerValue = 100f;
            foreach (var it in _collectModule.Animal.Template.CollectInfo.Results)
            {
                // Each amount is Quantity × DropBonus × working option factor, rounded, which
                // matches the formula in AnimalCollectModule's warehouse check.
                _changedProducts.Add(new ProductChanged
                {
                    ProductId = it.ProductId,
                    Amount = Mathf.RoundToInt(it.Quantity * _collectModule.WorkingPlaceData.DropBonus * Employees.WorkingOptions.WorkingOption.GetFactor(_collectModule.WorkingPlaceData.WorkingOption))
                });
            }

            // The entity can carry several assignment modules, so this picks the one whose
            // WorkingPlace is this collect module.
            var assignmentModule = _collectModule.Owner.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault((m) =>
            {
                return m.WorkingPlace == _collectModule;
            });

            // The work_times entry of the transfer data is only filled here.
            _workTimes = _employeeManager.UnassignAll(assignmentModule.CurrentAssignedEmployees);
            _collectModule.Animal.Data.CompletionTime = null;

            ShowHarvestedText();
        }

        private void ShowHarvestedText()
        {
            foreach (ProductChanged pc in _changedProducts)
            {
                IProductTemplate product = _productManager.GetTemplate(pc.ProductId);
                // The effect flies to the warehouse slot of the product's first category, so
                // Categories must not be empty.
                Vector3 dropPos = WarehouseWidget.GET_DROP_POSITION(product.Categories[0]);
                // The effect starts at the animal's cell, with cell Y mapped to negative world Z.
                Vector3 pos = WorldGUIUtils.World2UIPosition(new Vector3(_collectModule.Owner.Spatial.Cell.X, 0, -_collectModule.Owner.Spatial.Cell.Y), "UI - Infos/Pins");
                CollectEffect effect = new CollectEffect(
                    ProductUtils.GetProductImageSprite(_productManager.GetTemplate(pc.ProductId)),
                    pos,
                    dropPos,
                    pc.Amount);
                _messageBus.Publish(new EffectMessage(this, effect));
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _collectModule.Animal.Id);
            data.Add("work_times", _workTimes);
            data.Add("products_changed", _changedProducts);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            _productManager.UpdateProducts(new ProductsChanged
            {
                ProductsChange = _changedProducts
            });

            foreach (ProductChanged it in _changedProducts)
            {
                // The stat key is the product id followed by "_collected", incremented by the
                // collected amount.
                ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(it.ProductId + "_collected", it.Amount);
            }
        }

        public override string CommandName { get { return "collectAnimalProducts"; } }
    }
}
