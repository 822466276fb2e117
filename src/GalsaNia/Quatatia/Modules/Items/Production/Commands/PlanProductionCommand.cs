/*
 * Assigns a product conversion and an amount to a production slot and marks it planned, then shows
 * the building's production info after a short delay. AddTransferData reports the building, slot,
 * conversion id and amount. Started and CompletionTime are not touched here;
 * StartProductionCommand is what later begins the work.
 */
using System.Collections;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{
    public class PlanProductionCommand : AbstractCommand
    {		
        private readonly IProductConversion _production;
        private readonly IProductionSlot _slot;
        private readonly int _quantity;
        private readonly BuildingDataProvider _building;

        public PlanProductionCommand (IProductionSlot slot, IProductConversion production, BuildingDataProvider building, int quantity)
        {
            _slot = slot; 
            _production = production;
            _building = building;	
            _quantity = quantity;
        }

        protected override void ExecuteCommand()
        {
            _slot.ProductConversion = _production;
            _slot.ProductConversionId = _production.Id;
            _slot.Planned = true;
            // Multiplier used later for both the spent inputs and the collected outputs.
            _slot.Quantity = _quantity;
            _coroutineStarter.StartCoroutine(ShowIngameInfo());
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("building_instance_id", _building.Data.id);
            data.Add("slot_id",_slot.Id);
            data.Add("product_conversion_id", _production.Id);
            data.Add("amount",_quantity);
        }

        public override string CommandName
        {
            get { return "planProduction"; }
        }

        /// <summary>
        /// Coroutine started by ExecuteCommand; WaitForSeconds counts scaled game time, so 0.4
        /// seconds pass before the info for the building's owner entity is published.
        /// </summary>
        IEnumerator ShowIngameInfo()
        {
            yield return new WaitForSeconds(0.4f);
            _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ProductionIngameInfo), _building.Owner, true));
        }
    }
}
