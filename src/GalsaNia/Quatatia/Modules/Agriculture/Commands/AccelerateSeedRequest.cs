/*
 * Executes the base payment request first, then sets the field's completion time to the current
 * time. Its transfer data is the base request's data plus the field's instance id, sent under the
 * command name buyAccelerateSeed.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Agriculture.Commands
{
    /// <summary>
    /// Paid request that finishes a field's growth at once by setting its completion time to now.
    /// </summary>
    public class AccelerateSeedRequest : BasePaymentRequest<AccelerateSeedRequest>
    {
        readonly FieldDataProvider _dataProvider;

        public AccelerateSeedRequest(IPrice price, FieldDataProvider dataProvider) : base(price, 1)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // Runs only after the base execution, so the field changes after the payment step.
            _dataProvider.Data.CompletionTime = EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // Same key that AddSeedCommand and CancelSeedCommand use to name the field.
            data.Add("instance_id", _dataProvider.Id);
        }

        public override string CommandName { get { return "buyAccelerateSeed"; } }
    }
}
