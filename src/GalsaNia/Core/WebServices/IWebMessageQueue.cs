namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Sends messages to the server; answers and transport errors come back through Receive.
    /// </summary>
    public interface IWebMessageQueue
    {
        /// <summary>
        /// Must be called once before the first Send.
        /// </summary>
        void Init();

        void Send(WebMessage msg);

        bool HasNewMessages();

        WebMessage Receive();
    }
}
