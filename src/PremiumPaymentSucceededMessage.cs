/*
 * Bus message signalling a successful premium payment, carrying only its sender.
 */
using GalsaNia.Core.Messages;

public class PremiumPaymentSucceededMessage : MessageBase
{
    public PremiumPaymentSucceededMessage(object sender)
        : base(sender)
    {
    }
}
