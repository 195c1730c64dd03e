/*
 * Sends JSON-RPC calls through the remote services client to a local HttpListener and checks
 * results, error answers and a lost server. The constructor starts the listener on a free port and
 * runs Serve on a background task. It also registers the bus, converter and initializer in the
 * static ServiceLocator, then points RemoteServices at the listener's /rpc URL. Each test first
 * sets _reply and then triggers a call. RunUntil pumps FrameLoop and _remote until a callback
 * fires. Serve records each request and echoes its id into the reply.
 */
using System.Net;
using System.Text;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests
{
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// Public fields named to match the "name" and "level" keys of the reply's result object.
        /// </summary>
        public class Answer
        {
            public string name;
            public int level;
        }

        private class TestService : BaseService
        {
            public readonly UpJsonCall<Answer> getUser;

            /// <summary>
            /// "user" is the source that every request from this service carries, as the "source"
            /// check in ResultReachesOnComplete shows.
            /// </summary>
            public TestService(IRemoteServices remoting) : base(remoting, "user")
            {
                getUser = new UpJsonCall<Answer>(this, "getUser");
            }
        }

        private class Config : IConfig
        {
            public string Url;

            public string GetValue(string path)
            {
                // Only "server/url" has a value; every other path yields null.
                return path == "server/url" ? Url : null;
            }
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly MessageBus _bus = new MessageBus();
        private readonly GalsaNia.RemoteServices _remote;
        private readonly TestService _service;
        /// <summary>
        /// Filled on the listener thread under a lock and read on the test thread once RunUntil has
        /// returned.
        /// </summary>
        private readonly List<JObject> _requests = new List<JObject>();
        /// <summary>
        /// Reply template, which must be set before a call is made; Serve substitutes each "{id}"
        /// with the request's id.
        /// </summary>
        private string _reply;

        public WebServiceTests()
        {
            // FrameLoop is static, so it is reset on both construction and disposal to keep state
            // from crossing between tests.
            FrameLoop.Reset();
            var port = Player.Scene.FreePort();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            // GetContext blocks, so Serve runs on the thread pool while the test thread pumps
            // frames.
            Task.Run(Serve);

            var services = new ServiceManager();
            services.RegisterInstance<IMessageBus>(null, _bus);
            services.RegisterInstance<IJsonConverter>(null, new JsonDotNetConverter());
            services.RegisterSingleton<IInitializer, ApplicationInitializer>();
            ServiceLocator.Instance = services;
            GalsaNia.Core.WebServices.RemoteServices.Converter.Json = null;

            var queue = new GameObject("net").AddComponent<UniWebMessageQueue>();
            _remote = new GalsaNia.RemoteServices(queue);
            // The listener prefix ends in "/", so it also accepts requests to the /rpc path.
            _remote.Configure(new Config { Url = "http://127.0.0.1:" + port + "/rpc" });
            _service = new TestService(_remote);
        }

        public void Dispose()
        {
            _listener.Close();
            FrameLoop.Reset();
        }

        [Fact]
        public void ResultReachesOnComplete()
        {
            // For a request whose id is 7, Serve sends back "id":"7", so the answer matches the
            // pending call.
            _reply = "{\"id\":\"{id}\",\"result\":{\"name\":\"Ann\",\"level\":3},\"error\":null}";
            Answer answer = null;
            _service.getUser.OnComplete += a => answer = a;

            var message = _remote.CreateMessage();
            // The arguments 42 and "de" must reach the server as the JSON array [42,"de"] in
            // "params".
            _service.getUser.PrepareMessage(message, 42, "de");
            _remote.QueueMessage(_service.getUser, message);
            RunUntil(() => answer != null);

            Assert.Equal("Ann", answer.name);
            Assert.Equal(3, answer.level);
            // Single requires that one call produced exactly one HTTP request.
            var request = _requests.Single();
            Assert.Equal("getUser", (string)request["method"]);
            Assert.Equal("user", (string)request["source"]);
            Assert.Equal(message.requestId, (int)request["id"]);
            Assert.Equal(new JArray(42, "de"), request["params"]);
        }

        [Fact]
        public void ErrorAnswerReachesErrorPathAndTerminatesGame()
        {
            // An error answer with code -2 must reach the error callback and also publish a
            // TerminateGameMessage on the bus.
            _reply = "{\"id\":\"{id}\",\"result\":null,\"error\":{\"code\":-2,\"message\":\"logged out\",\"data\":null}}";
            WebError error = null;
            TerminateGameMessage terminate = null;
            _bus.Subscribe<TerminateGameMessage>(m => terminate = m);

            _service.getUser.Call(a => Assert.Fail("no result expected"), e => error = e);
            RunUntil(() => error != null);

            Assert.Equal(-2, error.code);
            Assert.Equal("logged out", error.message);
            Assert.Equal(TerminateError.CriticalCommunicationFault, terminate.ErrorType);
        }

        [Fact]
        public void LostServerReachesErrorPath()
        {
            // Closing the listener first makes the call fail at the transport level; Serve then
            // leaves its loop.
            _listener.Close();
            WebError error = null;
            _service.getUser.OnError += e => error = e;

            // With both callbacks null, the error can arrive only through the OnError event.
            _service.getUser.Call(null, null);
            RunUntil(() => error != null);

            // Only the presence of a message is checked, not its text.
            Assert.NotNull(error.message);
        }

        private void RunUntil(Func<bool> done)
        {
            // A 20-second deadline makes a missing answer fail the test instead of hanging it.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "no answer in time");
                // Each pass advances the frame loop and the remote client by 0.02 s, and the 5 ms
                // sleep gives the listener thread time to answer.
                FrameLoop.Tick(0.02f);
                _remote.TimedUpdate(0.02f);
                Thread.Sleep(5);
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, and returning then ends the task.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var request = JObject.Parse(body);
                lock (_requests) _requests.Add(request);
                // The (string) cast also turns a numeric id into text, so an id of 7 becomes "7".
                var bytes = Encoding.UTF8.GetBytes(_reply.Replace("{id}", (string)request["id"]));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it and ends that request before the loop waits for
                // the next one.
                context.Response.Close();
            }
        }
    }
}
