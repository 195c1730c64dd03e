using System.Collections.Generic;
using System.Net;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// One request to the server and, once the queue has handled it, its answer (result) or its
    /// transport error (error and status).
    /// </summary>
    public class WebMessage
    {
        public int requestId;
        public string url;
        public string contentType;
        public object[] originalParameters;
        public object currentPostData;
        public string postData;
        public Dictionary<string, string> headers;

        public string result;
        public string error;
        public WebExceptionStatus status;

        /// <summary>
        /// Serializes currentPostData as JSON into postData.
        /// </summary>
        public void BuildPostData()
        {
            postData = global::GalsaNia.Core.WebServices.RemoteServices.Converter.SerializeObject(currentPostData);
        }
    }
}
