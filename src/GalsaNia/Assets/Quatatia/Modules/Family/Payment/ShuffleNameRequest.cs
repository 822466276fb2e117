/*
 * Payment request for a new random baby name, sent as "buyShuffleName" with only the data the base
 * class adds.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Payment
{
    public class ShuffleNameRequest : BasePaymentRequest<ShuffleNameRequest>
    {
        public const string BUY_OPTION = "buy_name";

        public ShuffleNameRequest(IPrice price) : base(price, 1)
        {
        }

        public override string CommandName
        {
            get { return "buyShuffleName"; }
        }
    }
}
