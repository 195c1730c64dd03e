/*
 * Bus message signalling a canceled payment, carrying only its sender.
 */
using GalsaNia.Core.Messages;

public class PaymentCanceledMessage : MessageBase
{
    public PaymentCanceledMessage(object sender)
        : base(sender)
    {
    }
}
