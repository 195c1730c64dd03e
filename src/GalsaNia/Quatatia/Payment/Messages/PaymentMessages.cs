/*
 * Generic bus messages for payment outcomes, each parameterized by a PaymentResponse subtype. Only
 * the success message carries the response; the performed and fail messages carry just their
 * sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Payment.Messages
{
    public class PaymentSuccessMessage<TResponse> : MessageBase where TResponse : PaymentResponse
    {
        public PaymentSuccessMessage(object sender, TResponse response)
            : base(sender)
        {
            Response = response;
        }

        public TResponse Response { get; set; }
    }

    public class PaymentPerformedMessage<TResponse> : MessageBase where TResponse : PaymentResponse
    {
        public PaymentPerformedMessage(object sender)
            : base(sender)
        {
        }
    }

    public class PaymentFailMessage<TResponse> : MessageBase where TResponse : PaymentResponse
    {
        public PaymentFailMessage(object sender)
            : base(sender)
        {
        }
    }
}
