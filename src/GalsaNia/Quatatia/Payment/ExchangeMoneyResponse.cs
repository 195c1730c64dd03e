/*
 * Typed result of the exchange-money payment call, adding nothing to the shared payment fields.
 */
namespace GalsaNia.Quatatia.Payment
{
    public class ExchangeMoneyResponse : PaymentResponse
    {
    }
}
