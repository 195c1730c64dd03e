// Stand-in for the UniWeb HTTP client's Request: sends the request with System.Net.Http on a worker task.
// Requests go one after another in the order sent, as over the one kept-alive connection to the server.
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        public string method;
        public string uri;
        public byte[] bytes;
        public float timeout;
        public int maximumRedirects = 10;
        public bool acceptGzip = true;
        public Headers headers = new Headers();
        public Exception exception;
        public Response response;

        private Task task;
        private static Task last = Task.CompletedTask;
        private static readonly object gate = new object();

        public Request(string method, string uri) : this(method, uri, null)
        {
        }

        public Request(string method, string uri, byte[] bytes)
        {
            this.method = method;
            this.uri = uri;
            this.bytes = bytes;
        }

        /// <summary>
        /// True once the request has finished; then either exception or response is set.
        /// </summary>
        public bool isDone
        {
            get { return task != null && task.IsCompleted; }
        }

        /// <summary>
        /// Starts the request at once; the returned enumerator yields null until it is done, so a
        /// coroutine can `yield return r.Send();`.
        /// </summary>
        public IEnumerator Send()
        {
            lock (gate) task = last = last.ContinueWith(t => Run()).Unwrap();
            return Wait();
        }

        private IEnumerator Wait()
        {
            while (!isDone)
                yield return null;
        }

        private async Task Run()
        {
            try {
                var handler = new HttpClientHandler();
                handler.AllowAutoRedirect = maximumRedirects > 0;
                if (maximumRedirects > 0)
                    handler.MaxAutomaticRedirections = maximumRedirects;
                handler.AutomaticDecompression = acceptGzip ? DecompressionMethods.GZip | DecompressionMethods.Deflate : DecompressionMethods.None;
                using (var client = new HttpClient(handler)) {
                    if (timeout > 0)
                        client.Timeout = TimeSpan.FromSeconds(timeout);
                    var msg = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (bytes != null)
                        msg.Content = new ByteArrayContent(bytes);
                    foreach (var k in headers.Keys)
                        foreach (var v in headers.GetAll(k))
                            if (!msg.Headers.TryAddWithoutValidation(k, v) && msg.Content != null)
                                msg.Content.Headers.TryAddWithoutValidation(k, v);
                    using (var res = await client.SendAsync(msg)) {
                        var r = new Response();
                        r.status = (int)res.StatusCode;
                        r.message = res.ReasonPhrase;
                        r.bytes = await res.Content.ReadAsByteArrayAsync();
                        foreach (var h in res.Headers)
                            foreach (var v in h.Value)
                                r.headers.Add(h.Key, v);
                        foreach (var h in res.Content.Headers)
                            foreach (var v in h.Value)
                                r.headers.Add(h.Key, v);
                        response = r;
                        // As HTTPException says: a response other than 200 counts as a failure.
                        if (r.status != 200)
                            exception = new HTTPException(r.status + " " + r.message);
                    }
                }
            } catch (Exception e) {
                exception = e;
            }
        }
    }
}
