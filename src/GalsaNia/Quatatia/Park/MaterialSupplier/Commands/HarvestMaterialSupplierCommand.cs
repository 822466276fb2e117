/*
 * Harvests a material supplier's whole remaining stock in one step. ExecuteCommand turns the
 * output effects of any applied potions into a relative and an absolute bonus, computes one
 * product change per loot entry, unassigns the employees, empties the site and starts the collect
 * animations. OnCommandAdded then books those products into the warehouse, the statistics and the
 * message bus. AddTransferData sends the instance, work times and products, and ActionDone deletes
 * the entity when its template does not respawn and no quarries are left.
 */
namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
	using System.Collections.Generic;
	using System.Linq;
	using Helper;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Animals.Hunt;
	using GalsaNia.Quatatia.Modules.Commands;
	using GalsaNia.Quatatia.Modules.Effects;
	using GalsaNia.Quatatia.Modules.Effects.Messages;
	using GalsaNia.Quatatia.Modules.Employees;
	using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
	using GalsaNia.Quatatia.Modules.Items.Potions;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Rewards.Commands;
	using UnityEngine;

	public class HarvestMaterialSupplierCommand : GrantRandomRewardCommand
	{
		private MaterialSupplierDataProvider _dataProvider;
		/// <summary>
		/// Filled by ExecuteCommand and read by AddTransferData, ShowHarvestedText and
		/// OnCommandAdded, so they stay null until the command has executed.
		/// </summary>
		private IEnumerable<EmployeeWorkTime> _workTimes;
		private List<ProductChanged> _changedProducts;

		public HarvestMaterialSupplierCommand(MaterialSupplierDataProvider dataProvider) : base(dataProvider.Data, dataProvider.Owner)
		{
			_dataProvider = dataProvider;
		}

		#region implemented abstract members of AbstractCommand

		public override string CommandName
		{
			get
			{
				return "harvestMaterialSupplier";
			}
		}

		protected override void ExecuteCommand()
		{
			// Relative Output effects multiply into relativeBonus, which starts at 1, and absolute
			// ones add to absoluteBonus; effects of any other type are skipped.
			float relativeBonus = 1;
			float absoluteBonus = 0;
			if (_dataProvider.PotionIds != null)
			{
				var pm = ServiceLocator.Instance.GetService<IProductManager>();
				foreach (var pId in _dataProvider.PotionIds)
				{
					var product = pm.GetTemplate(pId);
					if (product.HasExtensionData<IPotionEffects>())
					{
						var potionEffects = from e in product.GetExtensionData<IPotionEffects>().PotionEffects
											where e.Type == PotionEffectType.Output
											select e; 
						foreach (var outputEffect in potionEffects.ToList())
						{
							if (outputEffect.Mode == PotionMode.Relative)
								relativeBonus *= outputEffect.Amount;
							else if (outputEffect.Mode == PotionMode.Absolute)
								absoluteBonus += outputEffect.Amount;
						}
					}
				}
			}

			_changedProducts = new List<ProductChanged>();

			// Amount = round(quarries_left × loot amount × DropBonus × working-option factor × (1
			// + relativeBonus/100) + absoluteBonus). With 3 quarries, amount 2, both factors 1 and
			// one relative potion of 50, that is round(6 × 1.5) = 9; with no potions it is round(6
			// × 1.01) = 6.
			foreach (var loot in _dataProvider.Template.Products)
			{
				_changedProducts.Add(new ProductChanged()
				{
					ProductId = loot.product_id,
					Amount = Mathf.RoundToInt(this._dataProvider.Data.quarries_left * loot.amount * _dataProvider.WorkingPlaceData.DropBonus * WorkingOption.GetFactor(_dataProvider.WorkingPlaceData.WorkingOption)
					                          * (1 + relativeBonus / 100) + absoluteBonus)
				});
			}

			var assignmentModule = _dataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>();
			_workTimes = _employeeManager.UnassignAll(assignmentModule.CurrentAssignedEmployees);
			// The site is emptied only after the amounts above have been computed from the
			// remaining quarry count.
			_dataProvider.Data.CompletionTime = null;
			_dataProvider.QuarriesLeft = 0;
			_dataProvider.PotionIds = null;
			ShowHarvestedText();
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("instance_id", _dataProvider.Id);
			data.Add("work_times", _workTimes);
			data.Add("products", _changedProducts);
		}

		private void ShowHarvestedText()
		{
			foreach(var product in _changedProducts)
			{
				var productTemplate = _productManager.GetTemplate(product.ProductId);
				// Categories[0] assumes every harvested product has at least one category; the
				// cell's Y is negated to become the world z coordinate.
				var pinPosition = Modules.Items.Products.Scripts.WarehouseWidget.GET_DROP_POSITION(productTemplate.Categories[0]);
				var spawnPosition = WorldGUIUtils.World2UIPosition(new Vector3(_dataProvider.Owner.Spatial.Cell.X, 0, -_dataProvider.Owner.Spatial.Cell.Y), "UI - Infos/Pins");
				var effect = new CollectEffect(ProductUtils.GetProductImageSprite(_productManager.GetTemplate(product.ProductId)), spawnPosition, pinPosition, product.Amount);
				_messageBus.Publish(new EffectMessage(this, effect));
			}
		}

		protected override void OnCommandAdded()
		{
			// Books the precomputed changes into the warehouse, then raises one
			// "<productId>_collected" statistic per product by its amount, so it relies on
			// ExecuteCommand having filled _changedProducts.
			base.OnCommandAdded();
			_productManager.UpdateProducts(new ProductsChanged { ProductsChange = _changedProducts });

			foreach(var changedProduct in _changedProducts)
			{
				ServiceLocator.Instance.GetService<Modules.Statistics.IStatistics>().IncrementStat(changedProduct.ProductId + "_collected", changedProduct.Amount);
			}


			_messageBus.Publish(new MaterialSupplierHarvestedMessage(this, _changedProducts));
		}

		#endregion

		public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
		{
			base.ActionDone(result);

			// Deletes the supplier only when its template does not respawn and no quarries remain;
			// a respawning site stays in place, empty.
			if (!_dataProvider.Template.Respawn && _dataProvider.QuarriesLeft == 0)
			{
				this._dataProvider.Owner.EntityManager.RemoveEntity(this._dataProvider.Owner);
			}
		}
	}
}
