namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// Holds the balance and applies changes to it.
    /// </summary>
    public interface IBalanceProvider
    {
        IBalance Balance { get; set; }

		void UpdateBalance (IBalanceChange change);

		/// <summary>
		/// Get an updated balance from the server
		/// </summary>
		void RefreshBalance ();
    }
}
