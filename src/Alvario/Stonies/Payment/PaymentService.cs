/*
 * Wraps the single remote call that fetches the payment configuration from the backend "User"
 * service. GetPaymentItems only queues the request; the response or error arrives through the
 * getPaymentConfig events that PaymentManager subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace Alvario.Stonies.Payment
{
    public class PaymentService : BaseService
    {
        public UpJsonCall<GetPaymentConfigResponse> getPaymentConfig;

        public PaymentService(IRemoteServices remoting) : base(remoting, "User")
        {
            getPaymentConfig = new UpJsonCall<GetPaymentConfigResponse>(this, "getPaymentConfig");
        }

        public void GetPaymentItems()
        {
            var message = RemoteServices.CreateMessage();
            getPaymentConfig.PrepareMessage(message);
            RemoteServices.QueueMessage(getPaymentConfig, message);
        }
    }
}
