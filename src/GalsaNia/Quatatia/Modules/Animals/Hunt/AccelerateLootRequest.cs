/*
 * Paid request that finishes an animal's loot timer at once. After the base payment command runs,
 * ExecuteCommand sets the animal data's CompletionTime to the current epoch time. The base
 * transfer data is extended with the animal instance id under "instance_id", and the request is
 * sent under the name "buyAccelerateLoot".
 */
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class AccelerateLootRequest : BasePaymentRequest<AccelerateLootRequest>
    {
        public const string BUY_OPTION = "finish_loot_base";

        private AnimalDataProvider _dataProvider;

        public AccelerateLootRequest(IPrice price, AnimalDataProvider dataProvider) : base(price, 1)
        {
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            _dataProvider.Data.CompletionTime = GalsaNia.Quatatia.Helper.EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _dataProvider.Id);
        }

        public override string CommandName
        {
            get
            {
                return "buyAccelerateLoot";
            }
        }
    }
}
