/*
 * Begins production in a planned slot: flags it started, removes the conversion's input products
 * from stock and announces the start, and sends the removed amounts with the command as
 * "spent_products".
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{
    public class StartProductionCommand : AbstractCommand
    {
        private readonly IProductionSlot _slot;
        private List<ProductChanged> _changedProducts;
        private readonly GameEntity _building;

        public StartProductionCommand(IProductionSlot slot, GameEntity building)
        {
            _slot = slot;
            _building = building;
        }

        protected override void ExecuteCommand()
        {
            _slot.Started = true;
            // Planned and Started are swapped, so ProductionEntityModule no longer treats the slot
            // as merely planned.
            _slot.Planned = false;
            _changedProducts = new List<ProductChanged>();
            foreach (var productSource in _slot.ProductConversion.ProductSources)
            {
                // Spent amount per input is source quantity times slot quantity; 4 per unit at
                // slot quantity 2 removes 8.
                _changedProducts.Add(new ProductChanged { ProductId = productSource.Product.Id, Amount = productSource.Quantity*_slot.Quantity });
            }
            _productManager.RemoveProducts(_changedProducts);
            _messageBus.Publish(new ProductionStartedMessage(this, _slot));            
        }


        public override string CommandName
        {
            get { return "startProduction"; }
        }

		
        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("slot_id", _slot.Id);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            // Null until ExecuteCommand has built the list.
            data.Add("spent_products", _changedProducts);
        }
    }
}
