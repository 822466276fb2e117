/*
 * Payment request that buys instant completion of an animal's collect job. After the base command
 * runs, it sets the animal's completion time to now. It also sends the animal's instance id, and
 * names the server command.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class AccelerateCollectRequest : BasePaymentRequest<AccelerateCollectRequest>
    {
        public const string BUY_OPTION = "finish_collect_base";

        readonly AnimalDataProvider _dataProvider;

        public AccelerateCollectRequest(IPrice price, AnimalDataProvider dataProvider): base(price, 1)
        {
            _dataProvider = dataProvider;
        }


        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // A completion time of now means the collect job counts as done right away.
            _dataProvider.Data.CompletionTime = EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _dataProvider.Id);
        }

        public override string CommandName { get { return "buyAccelerateCollect"; } }
    }
}
