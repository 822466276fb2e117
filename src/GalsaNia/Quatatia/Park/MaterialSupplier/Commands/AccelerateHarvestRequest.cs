/*
 * Payment request that asks the server to finish a material supplier's harvest under the command
 * name buyAccelerateHarvest, sending the supplier's instance id with the base transfer data. When
 * executed it also sets the supplier data's completion time to now, so the harvest counts as
 * finished locally.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
    public class AccelerateHarvestRequest : BasePaymentRequest<AccelerateHarvestRequest>
    {
        public const string BUY_OPTION = "finish_harvest_base";

        MaterialSupplierDataProvider _dataProvider;

        public AccelerateHarvestRequest(IPrice price, MaterialSupplierDataProvider dataProvider) : base((IBasePrice)price, 1)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // Runs after the base command, setting CompletionTime to the current epoch time.
            _dataProvider.Data.CompletionTime = EpochTime.NOW();
        }

		protected override void AddTransferData(Dictionary<string, object> data)
		{
            base.AddTransferData(data);
            // Dictionary.Add throws ArgumentException if the base already added an "instance_id"
            // key.
            data.Add("instance_id", _dataProvider.Id);
        }

		public override string CommandName
		{
			get
			{
				return "buyAccelerateHarvest";
			}
		}
	}
}
