using System;
using System.Collections.Generic;

namespace GalsaNia.Core.WebServices.JsonRPC
{
    /// <summary>
    /// One server method of a service. Results reach OnComplete, failures OnError; a message sent
    /// through Call also reaches the callbacks given to that Call.
    /// </summary>
    public abstract class AsyncCall<T>
    {
        private class Callbacks
        {
            public Action<T> OnResult;
            public Action<WebError> OnError;
        }

        private readonly Dictionary<WebMessage, Callbacks> _callbacks = new Dictionary<WebMessage, Callbacks>();
        private WebMessage _current;

        protected AsyncCall(BaseService service, string url)
        {
            Service = service;
            Url = url;
        }

        public event Action<T> OnComplete;

        public event Action<WebError> OnError;

        public BaseService Service { get; private set; }

        public string Url { get; private set; }

        public string ContentType { get; set; }

        /// <summary>
        /// Fills the message (url, body) for a call with these parameters.
        /// </summary>
        public abstract void PrepareMessage(WebMessage message, params object[] parameters);

        /// <summary>
        /// Turns the answer text into a result (FireResult) or an error (FireError).
        /// </summary>
        public abstract void HandleResult(string resultText);

        /// <summary>
        /// Sends one call; its answer goes to onResult or onError (either may be null) and to the
        /// events.
        /// </summary>
        public void Call(Action<T> onResult, Action<WebError> onError, params object[] parameters)
        {
            var remoting = Service.RemoteServices;
            var message = remoting.CreateMessage();
            PrepareMessage(message, parameters);
            _callbacks[message] = new Callbacks { OnResult = onResult, OnError = onError };
            remoting.QueueMessage(this, message);
        }

        /// <summary>
        /// Called by RemoteServices with the message that came back from the queue.
        /// </summary>
        public void Receive(WebMessage message)
        {
            _current = message;
            try
            {
                if (message.error != null)
                {
                    FireError(new WebError { message = message.error });
                }
                else
                {
                    HandleResult(message.result);
                }
            }
            finally
            {
                _callbacks.Remove(message);
                _current = null;
            }
        }

        protected void FireResult(T result)
        {
            var handler = OnComplete;
            if (handler != null)
            {
                handler(result);
            }
            var callbacks = CurrentCallbacks();
            if (callbacks != null && callbacks.OnResult != null)
            {
                callbacks.OnResult(result);
            }
        }

        protected virtual void FireError(WebError error)
        {
            var handler = OnError;
            if (handler != null)
            {
                handler(error);
            }
            var callbacks = CurrentCallbacks();
            if (callbacks != null && callbacks.OnError != null)
            {
                callbacks.OnError(error);
            }
        }

        // The callbacks are used once: a second Fire* for the same answer does not reach them again.
        private Callbacks CurrentCallbacks()
        {
            Callbacks callbacks;
            if (_current == null || !_callbacks.TryGetValue(_current, out callbacks))
            {
                return null;
            }
            _callbacks.Remove(_current);
            return callbacks;
        }
    }
}
