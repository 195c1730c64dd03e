using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Payment.Requests
{
    /// <summary>
    /// A payment request of any response type, as the payment manager runs it: set Balance, Bus
    /// and UserLevel, then call Execute.
    /// </summary>
    public interface IPaymentRequest
    {
        IBalanceProvider Balance { get; set; }

        IMessageBus Bus { get; set; }

        IUserLevelProvider UserLevel { get; set; }

        void Execute();
    }
}
