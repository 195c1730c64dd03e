// Stand-in for the UniWeb HTTP server that hosts HttpRequestHandlers: listens on 127.0.0.1:port and answers
// each request with the handler registered for its path (404 without one).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace HTTP.Server
{
    public class HttpServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, HttpRequestHandler> _handlers = new Dictionary<string, HttpRequestHandler>();
        private Thread _thread;

        public HttpServer(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Register(string path, HttpRequestHandler handler)
        {
            _handlers[path] = handler;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "HttpServer" };
            _thread.Start();
        }

        public void Stop()
        {
            try { _listener.Stop(); } catch (Exception) { }
            if (_thread != null) _thread.Join();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { break; }

                var request = new Request(context.Request.HttpMethod, context.Request.Url.ToString()) { response = new Response() };
                HttpRequestHandler handler;
                if (!_handlers.TryGetValue(context.Request.Url.AbsolutePath, out handler))
                {
                    request.response.status = 404;
                    request.response.message = "Not Found";
                }
                else
                {
                    handler.GET(request);
                }

                // The scene may stop the listener while an answer is written; the loop then ends.
                try
                {
                    var answer = context.Response;
                    answer.StatusCode = request.response.status;
                    answer.StatusDescription = request.response.message;
                    foreach (var key in request.response.headers.Keys)
                        foreach (var value in request.response.headers.GetAll(key))
                            if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) answer.ContentType = value;
                            else answer.Headers.Add(key, value);
                    var bytes = request.response.bytes ?? new byte[0];
                    answer.ContentLength64 = bytes.Length;
                    answer.OutputStream.Write(bytes, 0, bytes.Length);
                    answer.OutputStream.Close();
                }
                catch (Exception) { break; }
            }
        }
    }
}
