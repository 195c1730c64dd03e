/*
 * Generic payment request with a typed response; it holds a balance provider, a message bus and a
 * user level provider, and runs through Execute.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Payment.Requests
{
    /// <summary>
    /// TResponse must derive from PaymentResponse, and Response has only a getter.
    /// </summary>
    public interface IPaymentRequest<TResponse> : IPaymentRequest where TResponse : PaymentResponse
    {
        IBalanceProvider Balance { get; set; }

        IMessageBus Bus { get; set; }

        TResponse Response { get; }

        IUserLevelProvider UserLevel { get; set; }

        void Execute();
    }
}
