/*
 * Payment request that finishes an animal's taming at once by setting its completion time to the
 * current time when executed, and sends the animal's instance id along with the base payment data
 * under the buyAccelerateTame command.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Animals.Park;
namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class AccelerateTameRequest : BasePaymentRequest<AccelerateTameRequest>
    {
        public const string BUY_OPTION = "finish_tame_base";

        private AnimalDataProvider _dataProvider;

        public AccelerateTameRequest(IPrice price, AnimalDataProvider dataProvider) : base(price, 1u)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // Setting the time to now means the completion time is reached right away.
            _dataProvider.Data.CompletionTime = EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("instance_id", _dataProvider.Id);
        }

        public override string CommandName
        {
            get { return "buyAccelerateTame"; }
        }
    }
}
