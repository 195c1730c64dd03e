/*
 * Holds a balance change per currency that can be read and set.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IBalanceChange
	{
        int GetBalanceChange(Currency currency);

        void UpdateBalanceChange(Currency currency, int newAmount);
    }
}
