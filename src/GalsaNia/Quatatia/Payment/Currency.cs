/*
 * Currencies: Default (0), Premium (1) and Money (2).
 */
namespace GalsaNia.Quatatia.Payment
{
    public enum Currency
    {
        Default,
        Premium,
        Money
    }
}
