/*
 * Paid request that finishes a running production at once by setting the slot's completion time to
 * now after the base payment step has run; the building and slot ids are added to the base
 * transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment
{
    public class FinishProductionRequest : BasePaymentRequest<FinishProductionRequest>
    {
        public const string BUY_OPTION = "finish_production_base";
		private readonly IProductionSlot _slot;


        public FinishProductionRequest(IPrice price, IProductionSlot slot) : base(price, 1u)
        {
            _slot = slot;
        }


        protected override void OnValidatePriceSuccess()
        {
            base.OnValidatePriceSuccess();
        }


        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // With the completion time at now, the remaining-seconds checks in
            // ProductionEntityModule can treat the slot as finished, which shows the finish pin
            // and allows collection.
            _slot.CompletionTime = EpochTime.NOW();
        }


        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            data.Add("slot_id", _slot.Id);
        }


        public override string CommandName
        {
            get { return "buyFinishProduction"; }
        }
    }
}
