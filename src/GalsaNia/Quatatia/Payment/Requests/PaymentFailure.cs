/*
 * Payment failure reasons; InsufficientCurrency and InsufficientCurrencyPremium are aliases with
 * the same values as Balance and BalancePremium.
 */
namespace GalsaNia.Quatatia.Payment.Requests
{
    public enum PaymentFailure
    {
        None,
        Level,
        Balance,
        BalancePremium,
        Invalid,
        NoPriceSelected,
        Connection,
        InsufficientCurrency = Balance,
        InsufficientCurrencyPremium = BalancePremium
    }
}
