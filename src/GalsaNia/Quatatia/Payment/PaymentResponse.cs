/*
 * Server reply to a payment command. It holds the result, the failure reason, the error text and
 * the request it answers, which BasePaymentRequest sets after parsing.
 */
using System;
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public class PaymentResponse
    {
        public PaymentResultIdent Result { get; set; }
        
        
		[JsonProperty("error_reason")]
        public PaymentFailure ErrorReason { get; set; }

        public string Exception { get; set; }

        public IPaymentRequest Request { get; set; }
    }
}
