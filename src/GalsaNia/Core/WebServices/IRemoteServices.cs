using GalsaNia.Core.WebServices.JsonRPC;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Creates request messages and sends them, handing each answer back to the call that queued it.
    /// </summary>
    public interface IRemoteServices
    {
        /// <summary>
        /// The server address read from the config (key "server/url").
        /// </summary>
        string ServerUrl { get; }

        /// <summary>
        /// A new message with the next request id.
        /// </summary>
        WebMessage CreateMessage();

        void QueueMessage<T>(AsyncCall<T> call, WebMessage message);
    }
}
