/*
 * Client for the remote "Payment" service. GetPaymentPrototypes makes a getPaymentPrototypes JSON
 * call with the optional argument and passes either the deserialized response or the web error to
 * the callbacks.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentService : BaseService
    {
        public PaymentService(IRemoteServices remoting) 
            : base(remoting, "Payment")
        {
        }

        public void GetPaymentPrototypes(string option, Action<GetPaymentPrototypesResponse> resultCallback, Action<WebError> errorCallback = null)
        {
            UpJsonCall<GetPaymentPrototypesResponse> call = new UpJsonCall<GetPaymentPrototypesResponse>(this, "getPaymentPrototypes");
            call.Call(resultCallback, errorCallback, option);
        }
    }
}
