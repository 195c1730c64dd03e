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
        /// The response type is fixed by the request's generic parameter.
        /// </summary>
        void ExecuteRequest<TResponse>(IPaymentRequest<TResponse> request) where TResponse : PaymentResponse;

        void RefreshBalance ();
    }
}
