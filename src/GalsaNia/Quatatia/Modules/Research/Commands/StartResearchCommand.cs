/*
 * Starts a research on a slot. ExecuteCommand puts the research on the slot, marks it started with
 * no completion time, removes the research's input products from stock, and publishes a
 * ResearchStartedMessage. The products it removes are kept so AddTransferData can upload them as
 * "spent_products" with the slot, building and research ids.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Research.Commands {
	/// <summary>
	/// A command that starts the planned Slot 
	/// </summary>
	public class StartResearchCommand: AbstractCommand {
        private IResearchSlot _slot;
		private IResearch _research;

		int _deltaTime;
		private List<ProductChanged> _changedProducts;
		private GameEntity _building;

		/// <summary>
		/// The constructor
		/// </summary>
		public StartResearchCommand(IResearchSlot slot, IResearch research, GameEntity building) {
            _slot = slot;
			_research = research;
			_building = building;
		}

		/// <inheritdoc/>
		protected override void ExecuteCommand() {
			_deltaTime = _research.Duration;
            _slot.Research = _research;
			_slot.ResearchId = _research.Id;
            _slot.CompletionTime = null;
            _slot.Started = true;

			// Builds one ProductChanged per product source, holding its product id and quantity; a
			// research needing 3 of one product and 5 of another yields two entries with amounts 3
			// and 5.
			_changedProducts = new List<ProductChanged>();
			foreach(IProductConversionEntry conversion in _research.ProductSources) {
				_changedProducts.Add(new ProductChanged {
					ProductId = conversion.Product.Id,
					Amount = conversion.Quantity,
				});
			}
			// The whole list goes to the product manager in a single RemoveProducts call.
			_productManager.RemoveProducts(_changedProducts);

			_messageBus.Publish(new ResearchStartedMessage(this, _slot));
		}

		/// <inheritdoc/>
		public override string CommandName {
			get {
				return "startResearch";
			}
		}

		/// <inheritdoc/>
		protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("slot_id", _slot.Id);
			data.Add("building_instance_id", _slot.BuildingInstanceId);
			data.Add("research_id", _research.Id);
			// This list is created only in ExecuteCommand.
			data.Add("spent_products", _changedProducts);
		}
	}
}
