using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment.Messages
{
    /// <summary>
    /// Published when the server confirmed a paid request.
    /// </summary>
    public class PaymentSuccessMessage : MessageBase
    {
        public PaymentSuccessMessage(object sender, IPaymentRequest request) : base(sender)
        {
            Request = request;
        }

        public IPaymentRequest Request { get; private set; }
    }
}
