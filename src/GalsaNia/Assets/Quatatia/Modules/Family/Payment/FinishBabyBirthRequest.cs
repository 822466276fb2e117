/*
 * Payment request that buys the completion of a family's baby growth. The base class carries the
 * price, and this class adds the family building's instance id to the data sent with the request.
 * Once the base reports the command added, it runs an optional follow-up command.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Payment
{
    public class FinishBabyBirthRequest : BasePaymentRequest<FinishBabyBirthRequest>
    {
        public const string BUY_OPTION = "buy_baby_growth";

        private VOFamilyInfo _familyInfo;
        private ICommand _executeAfter;

        public FinishBabyBirthRequest(IPrice price, VOFamilyInfo familyInfo, ICommand executeAfter = null) : base(price, 1)
        {
            _familyInfo = familyInfo;
            _executeAfter = executeAfter;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // Added after the base entries; Dictionary.Add throws if the base already wrote this
            // key.
            data.Add("instance_id", _familyInfo.BuildingInstanceId);
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            if (_executeAfter != null) _executeAfter.Execute();
        }

        public override string CommandName
        {
            get { return "buyFinishBabyBirth"; }
        }
    }
}
