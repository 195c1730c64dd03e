/*
 * Turns service calls into JSON-RPC style requests and processes their replies. PrepareMessage
 * fills a WebMessage with the content type, the service URL and post data holding the method name,
 * request id, service name and params, and mirrors the request to the debug panel. HandleResult
 * later receives the raw reply, checks it for a server-side exception object, deserializes it into
 * JsonRpcResponse<T>, and fires either the result or an error. Every error goes through the
 * FireError override, which first publishes a TerminateGameMessage with
 * CriticalCommunicationFault, so any failed call raises that fault.
 */
namespace GalsaNia.Quatatia.WebServices
{
    using System;

    using GalsaNia.Core.Service;
    using GalsaNia.Core.Utils;
    using GalsaNia.Core.Util;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Core.WebServices.JsonRPC;
    using GalsaNia.Quatatia.Modules.Error;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Services;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using UnityEngine;

    public class UpJsonCall<T> : AsyncCall<T>
    {
        #region Fields

        /// <summary>
        /// Server method name, written into each request's post data by buildPostData.
        /// </summary>
        private readonly string Method;

        #endregion

        #region Constructors and Destructors

        public UpJsonCall(BaseService service, string method) : base(service, string.Empty)
        {
            this.ContentType = "application/json; charset=utf-8";
            this.Method = method;
        }

        #endregion

        #region Public Methods and Operators

        public override void HandleResult(string resultText)
        {
            // Each debug panel call sits in an empty catch, so a missing panel cannot interrupt
            // handling.
            try { DebugPanel.Instance.LastResponse = resultText; } catch (Exception) { }

            // Only the first 1000 characters are logged; Math.Min keeps Substring in range, so a
            // 300-character reply is logged whole.
            Logger.Log(
                string.Concat(
                    "[RPC:y]",
                    resultText.Substring(0, Math.Min(resultText.Length, 1000))),
                LogLevel.Info);

            // Pairs with the TimeLog call at the end to time the handling of this reply.
            Logger.ResetTime();
            try
            {
                // Can fire a server fault or show an error popup for an exception object inside
                // the result; handling then still continues on the normal path below.
                this.PrehandleResult(resultText);

                var result = RemoteServices.Converter.DeserializeObject<JsonRpcResponse<T>>(resultText);

                // A null result or a non-numeric id throws here, and that exception is swallowed
                // by this inner catch.
                try { DebugPanel.Instance.AddResponse(int.Parse(result.id), resultText, Time.realtimeSinceStartup); }
                catch (Exception) { }

                // Null when the text deserializes to nothing, for example an empty reply.
                if (result == null)
                {
                    this.FireError(
                        new WebError
                        {
                            message = "the response is empty, not deserializeable and/or wrong formatted:" + resultText
                        });
                }
                else if (result.error != null)
                {
                    this.FireError(this.JsonRpcErrorToWebError(result.error));
                }
                else
                {
                    base.FireResult(result.result);
                }
            }
            catch (Exception e)
            {
                // Null reference exceptions propagate to the caller; any other exception becomes a
                // WebError and an error log entry with the type argument and stack trace.
                if (e is NullReferenceException) throw;

                this.FireError(new WebError { message = e.GetFormatted() });
                Logger.Log(
                    "[Error]Error while trying to handle result ("
                    + typeof(T)
                    + "):"
                    + e.Message
                    + "\r\n"
                    + e.StackTrace
                    + "\r\n",
                    LogLevel.Error);
            }

            Logger.TimeLog("HandleResult for " + typeof(T));
        }

        public override void PrepareMessage(WebMessage message, params object[] parameters)
        {
            message.contentType = this.ContentType;
            // The owning service builds the full URL from this call's Url.
            message.url = this.Service.BuildUrl(this.Url);
            message.originalParameters = parameters;
            // requestId comes from the message created by the remote services, so the id in the
            // body matches the message that carries it.
            message.currentPostData = this.buildPostData(message.requestId, parameters);
            message.BuildPostData();
            try { DebugPanel.Instance.AddRequest(message.requestId, message.postData); } catch (Exception) { }
        }

        #endregion

        #region Methods

        protected override void FireError(WebError error)
        {
            // The fault is published before the base error handlers run.
            this.FireServerFault(error);
            base.FireError(error);
        }

        /// <summary>
        /// The error may be null; it is passed to the termination message as given.
        /// </summary>
        protected void FireServerFault(WebError error = null)
        {
            UnityEngine.Debug.Log("FireServerFault");
            ServiceLocator.Instance.
                GetService<Core.Messages.IMessageBus>()
                .Publish(new TerminateGameMessage(
                             this,
                             TerminateError.CriticalCommunicationFault,
                             error));
        }

        protected WebError JsonRpcErrorToWebError(JsonRpcError jsonRpcError)
        {
            return new WebError
                       {
                message = jsonRpcError.message,
                data = (object[])jsonRpcError.data,
                code = jsonRpcError.code
            };
        }

        /// <summary>
        /// Returns false only when the result holds an exception object whose forceRestart is true,
        /// after firing a server fault. Any other exception object shows a localized global error
        /// popup with the exception text and returns true. Replies without one also return true.
        /// The substring test keeps replies that do not contain "exception" from being parsed a
        /// second time.
        /// </summary>
        protected virtual bool PrehandleResult(string resultText)
        {
            if (resultText.Contains("exception"))
            {
                var result = RemoteServices.Converter.DeserializeObject<JsonRpcResponse<JToken>>(resultText);
                // Only an exception nested in the result object counts here; a top-level JSON-RPC
                // error is handled by HandleResult.
                if (result != null && result.result is JObject && result.result["exception"] != null)
                {
                    if (result.result["exception"]["forceRestart"] != null &&
                        result.result["exception"]["forceRestart"].Value<bool>())
                    {
                        this.FireServerFault(new WebError { message = result.result["exception"]["message"].ToString() });
                    }
                    else
                    {
                        ServiceLocator.Instance.
                            GetService<Core.Messages.IMessageBus>()
                            .Publish<ShowPopupMessage>(
                                new ShowErrorMessage(
                                    this,
                                    Loca.Get("error_main_global_error_text") + ":\n" +
                                    result.result["exception"],
                                    null));
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Request body: method name, request id, the service name as source, and the params in
        /// call order.
        /// </summary>
        private WebMessagePostData buildPostData(int requestId, params object[] parameters)
        {
            return new WebMessagePostData
            {
                method = this.Method,
                id = requestId,
                source = this.Service.Name,
                @params = parameters
            };
        }

        #endregion
    }
}
