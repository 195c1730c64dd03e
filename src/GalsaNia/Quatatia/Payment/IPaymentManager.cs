using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// Buy options by identifier, and execution of payment requests.
    /// </summary>
    public interface IPaymentManager
    {
        PaymentService PaymentService { get; }

        bool HasBuyOption(string identifier);

        IPrice GetBuyOption(string identifier);

        /// <summary>
        /// Runs the request with this manager's balance, bus and user level.
        /// </summary>
        void ExecuteRequest(IPaymentRequest request);

        void RefreshBalance ();
    }
}
