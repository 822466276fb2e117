using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Payment.Commands
{
    /// <summary>
    /// Takes a payment the server reported (a real-money purchase made outside the game): its
    /// rewards are granted and shown, and the server is told that the payment was fetched, so it
    /// is not reported again.
    /// </summary>
    public class FetchPaymentCommand : AbstractCommand
    {
        private readonly VOUserPayment _payment;

        public FetchPaymentCommand(VOUserPayment payment, IPaymentManager paymentManager)
        {
            _payment = payment;
        }

        protected override void ExecuteCommand()
        {
            if (_payment.Rewards != null && _payment.Rewards.Count > 0)
            {
                var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
                rewardManager.GrantRewards(_payment.Rewards);
                rewardManager.ShowRewards(_payment.Rewards);
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("payment_id", _payment.Id);
        }

        public override string CommandName
        {
            get { return "fetchPayment"; }
        }
    }
}
