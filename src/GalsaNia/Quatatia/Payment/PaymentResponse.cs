/*
 * Common shape of payment call results: the outcome, the server balance, detail text, a failure
 * reason read from the error_reason JSON key, and the originating request, which is set on the
 * client after receipt.
 */
using GalsaNia.Quatatia.Payment.Requests;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment
{
    public abstract class PaymentResponse
    {
        protected PaymentResponse() { }

        public PaymentResultIdent Result { get; set; }
        public Balance Balance { get; set; }
        public string Detail { get; set; }
        [JsonProperty("error_reason")]
        public PaymentFailure ErrorReason { get; set; }
        public IPaymentRequest Request { get; set; }
    }
}
