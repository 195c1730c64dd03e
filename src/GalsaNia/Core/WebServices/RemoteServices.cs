using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.WebServices.JsonRPC;

// In the root namespace (not GalsaNia.Core.WebServices, which holds the namespace RemoteServices), so
// that both ServiceConfig's type argument RemoteServices and the static RemoteServices.Converter of
// UpJsonCall, BuyCardResponse and CardPartTradeManager reach it through their enclosing namespaces.
namespace GalsaNia
{
    /// <summary>
    /// Sends the calls' messages through the IWebMessageQueue (registered as "WebMessageQueue") and,
    /// on every update, hands each answer that came back to the call that sent it.
    /// </summary>
    public class RemoteServices : IRemoteServices, IUpdatable, IConfigurable
    {
        /// <summary>
        /// The config key holding the game server's address.
        /// </summary>
        public const string ServerUrlKey = "server/url";

        private readonly IWebMessageQueue _queue;
        private readonly Dictionary<WebMessage, Action<WebMessage>> _pending = new Dictionary<WebMessage, Action<WebMessage>>();
        private bool _queueInitialized;
        private int _lastRequestId;

        public RemoteServices(IWebMessageQueue queue)
        {
            _queue = queue;
        }

        /// <summary>
        /// The game's JSON converter (the same one as GalsaNia.Core.WebServices.RemoteServices.Converter).
        /// </summary>
        public static IJsonConverter Converter
        {
            get { return global::GalsaNia.Core.WebServices.RemoteServices.Converter.Json; }
        }

        public string ServerUrl { get; set; }

        public void Configure(IConfig config)
        {
            ServerUrl = config.GetValue(ServerUrlKey);
            Logger.Log("[RPC:g]Server url set to " + ServerUrl, LogLevel.Info);
        }

        public WebMessage CreateMessage()
        {
            return new WebMessage { requestId = ++_lastRequestId };
        }

        public void QueueMessage<T>(AsyncCall<T> call, WebMessage message)
        {
            if (!_queueInitialized)
            {
                _queue.Init();
                _queueInitialized = true;
            }
            if (message.contentType != null)
            {
                if (message.headers == null)
                {
                    message.headers = new Dictionary<string, string>();
                }
                message.headers["Content-Type"] = message.contentType;
            }
            _pending[message] = call.Receive;
            _queue.Send(message);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Hands every message the queue has received to its call. Answers to messages this object
        /// did not send (or sent before a reset of the queue) are dropped.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
            while (_queue.HasNewMessages())
            {
                var message = _queue.Receive();
                Action<WebMessage> receive;
                if (_pending.TryGetValue(message, out receive))
                {
                    _pending.Remove(message);
                    receive(message);
                }
            }
            return true;
        }
    }
}
