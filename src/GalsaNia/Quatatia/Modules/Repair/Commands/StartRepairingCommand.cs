/*
 * Starts a planned repair. It switches the slot from planned to started and turns the slot's
 * required products into a list of product id and amount changes. It removes those products
 * through the product manager, announces the start and hides the repair info pin. The same change
 * list is sent to the server as the spent products.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Repair.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class StartRepairingCommand:AbstractCommand
	{
		private IRepairSlot _repairSlot;
		private GameEntity _entity;

		List<ProductChanged> _changedProducts;

		public StartRepairingCommand (IRepairSlot repairSlot,GameEntity entity)
		{
			_repairSlot = repairSlot;
			_entity = entity;
		}

		protected override void ExecuteCommand ()
		{
			_repairSlot.Started = true;
			_repairSlot.Planned = false;

			_changedProducts = new List<ProductChanged> ();
			var products=_repairSlot.GetRequiredProducts ();
			foreach (var product in products) {
				// Each required entry gives one change: needing 3 of a product becomes Amount 3
				// for that product's id.
				_changedProducts.Add (new ProductChanged () {
					ProductId=product.Product.Id,
					Amount=product.Count
				});
			}

			_productManager.RemoveProducts (_changedProducts);


			_messageBus.Publish (new RepairingStartedMessage (this, _repairSlot));
			_messageBus.Publish(new HideIngameInfoMessage(this,typeof(UI.RepairIngameInfo),_entity,true));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("slot_id", _repairSlot.Id);
			data.Add ("building_instance_id", _repairSlot.BuildingInstanceId);
			data.Add ("spent_products", _changedProducts);
		}

		public override string CommandName {
			get {
				return "startRepair";
			}
		}
	}
}
