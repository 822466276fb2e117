/*
 * Harvests a single quarry when another player helps. It grants the plain loot amounts, decrements
 * the remaining quarries and, if a worker timer is running, shortens that timer by one quarry's
 * duration. The base command's random reward is granted only by the call that takes the last
 * quarry. The protected fields and ShowHarvestedText are shared with the energy harvest subclass,
 * and OnCommandAdded books the products, statistics and harvested message after execution.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
	using System.Collections.Generic;
	using Helper;
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.Modules.Animals.Hunt;
	using GalsaNia.Quatatia.Modules.Commands;
	using GalsaNia.Quatatia.Modules.Effects;
	using GalsaNia.Quatatia.Modules.Effects.Messages;
	using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
	using GalsaNia.Quatatia.Modules.Statistics;
	using GalsaNia.Quatatia.Modules.Rewards.Commands;
	using UnityEngine;

	public class HarvestMaterialSupplierWithoutEnergyCommand : GrantRandomRewardCommand
	{
        protected MaterialSupplierDataProvider _dataProvider;
        protected List<ProductChanged> _changedProducts;

        public HarvestMaterialSupplierWithoutEnergyCommand(IMessageBus messageBus, MaterialSupplierDataProvider dataProvider) : base(dataProvider.Data, dataProvider.Owner)
        {
            _messageBus = messageBus;
            _dataProvider = dataProvider;
        }

        public override string CommandName
        {
            get
            {
                return "harvestMaterialSupplierWithoutEnergy";
            }
        }

        protected override void ExecuteCommand()
        {
            _changedProducts = new List<ProductChanged>();

            // One quarry yields each loot entry's amount unscaled, matching
            // HasWarehouseSpaceForSingleDrop in the module.
            foreach (var loot in _dataProvider.Template.Products)
            {
                _changedProducts.Add(new ProductChanged()
                {
                    ProductId = loot.product_id,
                    Amount = Mathf.RoundToInt(loot.amount)
                });
            }

            this._dataProvider.QuarriesLeft--;
            // Only the harvest that empties the site keeps the random reward. Starting from 3
            // quarries left, the first two calls disable it and the third keeps it.
            if (this._dataProvider.QuarriesLeft > 0)
            {
               _grantRandomReward = false;
            }

            // The remaining seconds are scaled into work units by WorkBonus, one quarry's duration
            // (QuarryDuration × duration factor) is subtracted, and the rest is scaled back and
            // rounded up. For example, 300 s left with WorkBonus 2 gives 600; minus 100 × 1 leaves
            // 500; 500 / 2 gives 250 s.
            if (_dataProvider.Data.CompletionTime != null)
            {
                float remaining = _dataProvider.Data.CompletionTime.GetRemainingSeconds() * _dataProvider.WorkingPlaceData.WorkBonus;
                float durationLeft = remaining - this._dataProvider.Template.QuarryDuration * WorkingOption.GetDurationFactor(_dataProvider.WorkingPlaceData.WorkingOption);
                this._dataProvider.Data.CompletionTime = EpochTime.FromDelta((int)Mathf.Ceil(durationLeft * (1 / _dataProvider.WorkingPlaceData.WorkBonus)));
            }
            ShowHarvestedText();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", this._dataProvider.Id);
            data.Add("products", _changedProducts);
        }

        /// <summary>
        /// Publishes one collect effect per changed product, flying from the supplier's cell to the
        /// warehouse drop position of the product's first category.
        /// </summary>
        protected void ShowHarvestedText()
        {
            foreach (var product in _changedProducts)
            {
                var productTemplate = _productManager.GetTemplate(product.ProductId);
                var pinPosition = Modules.Items.Products.Scripts.WarehouseWidget.GET_DROP_POSITION(productTemplate.Categories[0]);
                var spawnPosition = WorldGUIUtils.World2UIPosition(new Vector3(_dataProvider.Owner.Spatial.Cell.X, 0, -_dataProvider.Owner.Spatial.Cell.Y), "UI - Infos/Pins");
                var effect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(product.ProductId)), spawnPosition, pinPosition, product.Amount);
                _messageBus.Publish(new EffectMessage(this, effect));
            }
        }

        protected override void OnCommandAdded()
        {
            // Reads _changedProducts, so ExecuteCommand must have run first; each statistic key is
            // the product id followed by "_collected".
            base.OnCommandAdded();
            _productManager.UpdateProducts(new ProductsChanged { ProductsChange = _changedProducts });

            foreach(var changedProduct in _changedProducts)
            {
                global::GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(changedProduct.ProductId + "_collected", changedProduct.Amount);
            }

            _messageBus.Publish(new MaterialSupplierHarvestedMessage(this, _changedProducts));
        }

        public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // With a respawning template, an emptied supplier stays in the park.
            if (!_dataProvider.Template.Respawn && _dataProvider.QuarriesLeft == 0)
            {
                this._dataProvider.Owner.EntityManager.RemoveEntity(this._dataProvider.Owner);
            }
        }
    }
}
