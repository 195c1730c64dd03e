/*
 * Balance per currency: read it, set a new amount, and check sufficiency by currency and amount or
 * by an IPrice.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IBalance
    {
        int GetBalance(Currency currency);

        void UpdateBalance(Currency currency, int newAmount);

        bool IsSufficient(Currency currency, int amount);

        bool IsSufficient(IPrice price);
    }
}
