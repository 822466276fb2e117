/*
 * Collects an animal's pending loot through the employee assigned to it. ExecuteCommand finds the
 * assignment module whose working place is this loot provider and takes its first employee. It
 * builds one ProductChanged for each loot id that employee's activity types may loot, then clears
 * the loot, unassigns the employees and publishes a collect effect for each product. The granted
 * list and the returned work times go into the transfer data. OnCommandAdded then applies the
 * changes through the product manager and raises a "<productId>_collected" statistic by each
 * amount.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class CollectLootCommand : AbstractCommand
    {
        private LootProvider _lootProvider;

        private IEnumerable<EmployeeWorkTime> _workTimes;

        private List<ProductChanged> _changedProducts;

        public CollectLootCommand(LootProvider lootProvider)
        {
            _lootProvider = lootProvider;
            _changedProducts = new List<ProductChanged>();
        }

        protected override void ExecuteCommand()
        {
            // Both First calls throw unless some assignment module on the owner targets this
            // provider and has at least one employee assigned.
            WorkingPlaceAssignmentModule assignmentModule = _lootProvider.Owner.GetModules<WorkingPlaceAssignmentModule>().First(e => e.WorkingPlace == _lootProvider);
            EmployeeDataProvider employee = assignmentModule.CurrentAssignedEmployees.First();
            foreach (string productId in _lootProvider.Loot)
            {
                if (_lootProvider.MayLoot(productId, employee.Data.GetActivityTypes()))
                {
                    // The amount is the ceiling of the loot amount times the working option
                    // factor. For example, 3 × 1.5 = 4.5 gives 5.
                    _changedProducts.Add(new ProductChanged
                    {
                        ProductId = productId,
                        Amount = (int)(Mathf.Ceil(_lootProvider.GetLootAmount(productId) * WorkingOption.GetFactor(_lootProvider.WorkingPlaceData.WorkingOption)))
                    });
                }
            }

            // The loot is cleared after the list is built, so ids the employee was not allowed to
            // loot are dropped rather than kept for later.
            _lootProvider.ClearLoot();

            // Must run after the loop, which reads the first assigned employee's activity types.
            _workTimes = _employeeManager.UnassignAll(assignmentModule.CurrentAssignedEmployees);

            ShowHarvestedText();
        }

        private void ShowHarvestedText()
        {
            foreach (ProductChanged product in _changedProducts)
            {
                IProductTemplate template = _productManager.GetTemplate(product.ProductId);
                // Each effect flies from the owner's cell to the warehouse drop position for the
                // template's first category. The cell Y is negated because world z is minus the
                // cell Y.
                Vector3 target = WarehouseWidget.GET_DROP_POSITION(template.Categories[0]);
                Vector3 position = Helper.WorldGUIUtils.World2UIPosition(new Vector3((int)_lootProvider.Owner.Spatial.Cell.X, 0, -(int)_lootProvider.Owner.Spatial.Cell.Y), "UI - Infos/Pins");
                CollectEffect effect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(product.ProductId)), position, target, product.Amount);
                _messageBus.Publish(new EffectMessage(this, effect));
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _lootProvider.WorkingPlaceId);
            data.Add("granted_loot", _changedProducts);
            data.Add("work_times", _workTimes);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            _productManager.UpdateProducts(new ProductsChanged { ProductsChange = _changedProducts });

            foreach (ProductChanged productChanged in _changedProducts)
            {
                ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(productChanged.ProductId + "_collected", productChanged.Amount);
            }
        }

        public override string CommandName
        {
            get
            {
                return "collectLoot";
            }
        }
    }
}
