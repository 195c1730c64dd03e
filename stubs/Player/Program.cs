// Plays the host's (Unity player's) part: builds the object the first scene holds (Bootstrap and the components
// it reads), then drives the Unity stand-in's frame loop at 30 frames a second. Usage: Player <seconds> [--game stonies]
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using HTTP.Server;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const int FramesPerSecond = 30;

        public static int Main(string[] args)
        {
            float seconds;
            if (args.Length < 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                Console.Error.WriteLine("Usage: Player <seconds> [--game stonies]");
                return 2;
            }
            var stonies = false;
            for (var i = 1; i < args.Length; i++)
            {
                if (args[i] == "--game" && i + 1 < args.Length)
                {
                    stonies = args[++i] == "stonies";
                }
            }

            var bootstrap = Scene.Build(stonies);
            Console.WriteLine("[Player] " + bootstrap.GetType().Name + " for " + seconds + " s at " + FramesPerSecond + " fps");
            // The start's milestones, which the game does not log itself.
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            bus.Subscribe<AllInitializedMessage>(m => Console.WriteLine("[Player] AllInitializedMessage"));
            bus.Subscribe<SimTickMessage>(m => Console.WriteLine("[Player] SimTickMessage, own park entities: " + OwnEntities()));
            bus.Subscribe<MiniTasksReceivedMessage>(m => Console.WriteLine("[Player] mini task bar, " + Scene.TaskBarLabels().Length + " tasks: " + string.Join(" | ", Scene.TaskBarLabels())));
            bus.Subscribe<UpdateMiniTaskMessage>(m => Console.WriteLine("[Player] mini task counted: " + string.Join(" | ", Scene.TaskBarLabels())));

            var stop = false;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop = true;
            };

            // Each frame gets the time that really passed since the last one (at most a third of a second,
            // like Unity's maximum delta time); frames are paced to 30 a second.
            var clock = Stopwatch.StartNew();
            var last = 0.0;
            var frames = 0L;
            while (!stop && clock.Elapsed.TotalSeconds < seconds)
            {
                var now = clock.Elapsed.TotalSeconds;
                FrameLoop.Tick(frames == 0 ? 1f / FramesPerSecond : (float)Math.Min(now - last, 1.0 / 3));
                last = now;
                if (frames++ == 0)
                {
                    FrameLoop.ApplicationFocus(true);
                }
                var wait = (double)frames / FramesPerSecond - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            Console.WriteLine("[Player] stopped after " + frames + " frames, " + clock.Elapsed.TotalSeconds.ToString("F1", CultureInfo.InvariantCulture) + " s, own park entities: " + OwnEntities());
            return 0;
        }

        private static int OwnEntities()
        {
            var own = ServiceLocator.Instance.GetService<IInstanceManager>().Own;
            return own == null ? 0 : own.EntityManager.GetEntities().Count();
        }
    }

    /// <summary>
    /// What the first scene holds, as the host builds it: Bootstrap (or StoniesBootstrap) with the components
    /// it reads, and the objects it is given.
    /// </summary>
    public static class Scene
    {
        // The scene's sound effect object: SoundManager plays each effect on the first of these that is free.
        private const int SoundEffectSources = 4;

        public static Bootstrap Build(bool stonies)
        {
            // Scenes are not written: a level loaded by name (Navigator's window scenes) is an empty root
            // object of that name, which Navigator then finds with GameObject.Find.
            FrameLoop.LevelLoader = name => new GameObject(name);

            var soundEffectSource = new GameObject("SoundEffectSource");
            for (var i = 0; i < SoundEffectSources; i++)
            {
                soundEffectSource.AddComponent<AudioSource>();
            }

            // The one HUD widget of the UI scene that the start reaches (UserManager hands it the first-purchase
            // offer through FirstPremiumWidget.Instance on each simulation tick).
            var firstPremium = new GameObject("FirstPremiumWidget");
            firstPremium.SetActive(false);
            var widget = firstPremium.AddComponent<FirstPremiumWidget>();
            widget.Rabbit = new GameObject("Rabbit").transform;
            widget.StartPackage = new GameObject("StartPackage").transform;
            widget.Rabbit.parent = widget.StartPackage.parent = firstPremium.transform;

            // The HUD's mini task bar: five slots from a prefab with the task label, its info panel and the
            // description button. Its view model resolves IMiniTaskManager, which starts the mini tasks.
            var prefab = new GameObject("MiniTask");
            var slot = prefab.AddComponent<MiniTaskViewModel>();
            slot.TaskInfo = new GameObject("Info");
            slot.TaskInfo.transform.parent = prefab.transform;
            slot.TaskLabel = new GameObject("Label").AddComponent<UILabel>();
            slot.TaskLabel.transform.parent = prefab.transform;
            var description = new GameObject("Description");
            description.transform.parent = prefab.transform;
            description.AddComponent<GalsaNia.Core.DataBinding.Binder>();
            var taskBar = new GameObject("MiniTaskBar");
            taskBar.SetActive(false);
            var bar = taskBar.AddComponent<MiniTaskBarViewModel>();
            bar.Prefab = prefab;
            bar.Table = new GameObject("Table").AddComponent<UIGrid>();
            bar.Table.transform.parent = taskBar.transform;

            // The HTTP library's examples: its server stand-in on a free port of 127.0.0.1 hosts the two handlers,
            // and KeepAliveExample requests the hello handler three times.
            var port = FreePort();
            var http = new GameObject("HttpServer").AddComponent<HttpServerHost>();
            http.Server = new HttpServer(port);
            http.Server.Register("/hello", new HelloWorldHandler());
            http.Server.Register("/json", new AnotherHelloWorldHandler());
            http.Server.Start();
            new GameObject("KeepAliveExample").AddComponent<KeepAliveExample>().Url = "http://127.0.0.1:" + port + "/hello";

            // Built inactive so the inspector field is set before Awake runs, as when Unity loads a scene.
            var main = new GameObject("Bootstrap");
            main.SetActive(false);
            main.AddComponent<UniWebMessageQueue>();
            main.AddComponent<WWWResourceLoader>();
            main.AddComponent<ResourcesResourceLoader>();
            main.AddComponent<AllResourcesResourceLoader>();
            Bootstrap bootstrap = stonies ? main.AddComponent<StoniesBootstrap>() : main.AddComponent<Bootstrap>();
            bootstrap.SoundEffectSource = soundEffectSource;
            main.SetActive(true);
            firstPremium.SetActive(true);
            taskBar.SetActive(true);

            // The analytics sample beside the game: a Flurry session from start to end, an event every 300 frames.
            new GameObject("main").AddComponent<main>();
            return bootstrap;
        }

        /// <summary>The texts of the task bar's shown slots.</summary>
        public static string[] TaskBarLabels()
        {
            var bar = GameObject.Find("MiniTaskBar").GetComponent<MiniTaskBarViewModel>();
            return bar.Table.GetComponentsInChildren<MiniTaskViewModel>(true).Where(each => each.gameObject.activeSelf).Select(each => each.TaskLabel.text).ToArray();
        }

        /// <summary>A port of 127.0.0.1 nobody listens on.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>The scene object that hosts the HTTP server stand-in; the server stops when the scene ends.</summary>
    public class HttpServerHost : MonoBehaviour
    {
        public HttpServer Server;

        private void OnDestroy()
        {
            Server.Stop();
        }
    }
}
