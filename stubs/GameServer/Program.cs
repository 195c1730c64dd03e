// Stand-in for the game's server: a small JSON-RPC server on 127.0.0.1 that answers the calls of the
// game client (body {"method","id","source","params"}, answer {"id","result","error"}), routed on
// (source, method) whatever the URL path, over an in-memory state the calls change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// A call that is refused with a JSON-RPC error answer.
    /// </summary>
    public class RpcException : Exception
    {
        public int Code;
        public RpcException(int code, string message) : base(message) { Code = code; }
    }

    public class Router
    {
        private readonly Dictionary<string, Func<JArray, JToken>> _routes = new Dictionary<string, Func<JArray, JToken>>();

        // Sources differ in case between services ("user"/"User", "tasks"/"Tasks"), so they are
        // compared lower-cased; method names are exact.
        public void Add(string source, string method, Func<JArray, JToken> handler)
        {
            _routes[source.ToLowerInvariant() + "." + method] = handler;
        }

        public Func<JArray, JToken> Find(string source, string method)
        {
            Func<JArray, JToken> handler;
            return _routes.TryGetValue((source ?? "").ToLowerInvariant() + "." + method, out handler) ? handler : null;
        }

        /// <summary>
        /// Whether a call (lower-cased "source.method") is answered now; a refused one gets the error
        /// code -2 the client reads as "no longer logged in".
        /// </summary>
        public Func<string, bool> Allowed = name => true;
    }

    /// <summary>
    /// The server: listens on 127.0.0.1:port on a thread of its own until Stop.
    /// </summary>
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Router _router = new Router();
        private Thread _thread;
        private volatile bool _stopping;

        public Server(int port)
        {
            State = new GameState();
            UserHandlers.Register(_router, State);
            ParkHandlers.Register(_router, State);
            ModuleHandlers.Register(_router, State);
            SocialHandlers.Register(_router, State);
            PaymentHandlers.Register(_router, State);
            // Only the calls before and of the login are answered while the player is not logged in (a
            // session the server ended, e.g. by a login elsewhere).
            _router.Allowed = name => State.LoggedIn || name.StartsWith("util.") || name == "user.validateversion" || name == "user.loginaction" || name == "user.validatelogin";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public GameState State { get; private set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_stopping) return;
            _stopping = true;
            try { _listener.Stop(); } catch (Exception) { }
            _thread.Join();
        }

        private void Listen()
        {
            while (!_stopping)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    break;  // listener stopped
                }
                try
                {
                    // the state is one player's: calls are handled one at a time
                    lock (State) Program.Handle(context, _router);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[error] " + e.Message);
                    try { context.Response.Abort(); } catch (Exception) { }
                }
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18080;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }

            var server = new Server(port);
            server.Start();
            Console.WriteLine("GameServer (stand-in) listening on http://127.0.0.1:" + port + "/");

            var stopped = new ManualResetEventSlim();
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stopped.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, ctx => { ctx.Cancel = true; stopped.Set(); }))
            {
                stopped.Wait();
            }
            server.Stop();
            Console.WriteLine("GameServer stopped.");
            return 0;
        }

        public static void Handle(HttpListenerContext context, Router router)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            JObject answer;
            if (context.Request.HttpMethod != "POST")
            {
                answer = Error(null, -32600, "POST a JSON-RPC body");
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> refused");
            }
            else
            {
                answer = Dispatch(body, router);
            }

            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer, Formatting.None, settings));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public static JObject Dispatch(string body, Router router)
        {
            JObject request;
            try
            {
                request = JObject.Parse(body);
            }
            catch (JsonException)
            {
                Console.WriteLine("(unparsable body) -> -32700");
                return Error(null, -32700, "Parse error");
            }

            var id = request["id"];
            var source = (string)request["source"];
            var method = (string)request["method"];
            var parameters = request["params"] as JArray ?? new JArray();
            var name = source + "." + method;

            var handler = router.Find(source, method);
            if (handler == null)
            {
                Console.WriteLine(name + " -> unknown method (-32601)");
                return Error(id, -32601, "Method not found: " + name);
            }

            if (!router.Allowed(name.ToLowerInvariant()))
            {
                Console.WriteLine(name + " -> not logged in (-2)");
                return Error(id, -2, "No longer logged in: " + name);
            }

            try
            {
                var result = handler(parameters);
                Console.WriteLine(name + Summary(parameters));
                return new JObject { ["id"] = id, ["result"] = result ?? JValue.CreateNull(), ["error"] = null };
            }
            catch (RpcException e)
            {
                Console.WriteLine(name + " -> error " + e.Code + ": " + e.Message);
                return Error(id, e.Code, e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(name + " -> internal error: " + e.Message);
                return Error(id, -32603, "Internal error: " + e.Message);
            }
        }

        private static string Summary(JArray parameters)
        {
            var text = parameters.ToString(Formatting.None);
            return text == "[]" ? "" : " " + (text.Length > 160 ? text.Substring(0, 160) + "..." : text);
        }

        // error.data is read by the client as object[], so it is an array (here empty).
        private static JObject Error(JToken id, int code, string message)
        {
            return new JObject
            {
                ["id"] = id,
                ["result"] = null,
                ["error"] = new JObject { ["code"] = code, ["message"] = message, ["data"] = new JArray() },
            };
        }
    }

    /// <summary>
    /// Reads the positional params array (numbers may come as strings, missing ones as defaults).
    /// </summary>
    public static class P
    {
        public static JToken At(JArray p, int i) { return p != null && i < p.Count ? p[i] : null; }

        public static int Int(JArray p, int i, int def = 0)
        {
            var t = At(p, i);
            if (t == null || t.Type == JTokenType.Null) return def;
            if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
            int v;
            return int.TryParse(t.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : def;
        }

        public static string Str(JArray p, int i, string def = null)
        {
            var t = At(p, i);
            return t == null || t.Type == JTokenType.Null ? def : t.ToString();
        }

        public static bool Bool(JArray p, int i)
        {
            var t = At(p, i);
            if (t == null || t.Type == JTokenType.Null) return false;
            if (t.Type == JTokenType.Boolean) return (bool)t;
            var s = t.ToString();
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
