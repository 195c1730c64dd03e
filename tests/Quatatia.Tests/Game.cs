using System.Reflection;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace Quatatia.Tests
{
    /// <summary>
    /// The program as the player starts it: the stand-in game server on a free port of 127.0.0.1, the data
    /// files pointed at it, and the first scene's object with Bootstrap, driven frame by frame.
    /// </summary>
    public sealed class Game : IDisposable
    {
        private readonly string _resources;
        private readonly List<string> _log = new List<string>();

        public Game(bool stonies = false)
        {
            var port = Player.Scene.FreePort();

            _resources = Path.Combine(Path.GetTempPath(), "quatatia-tests-" + port);
            var source = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(_resources, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace("127.0.0.1:18080", "127.0.0.1:" + port));
            }

            FrameLoop.Reset();
            // the player's preferences of this game alone
            PlayerPrefs.DeleteAll();
            Resources.RootPath = _resources;
            // the game's cache files of this game alone
            Application.persistentDataPath = Path.Combine(_resources, "persistent");
            Application.RegisterLogCallback((text, stack, type) => { lock (_log) _log.Add(type + " " + text); });
            Server = new GameServer.Server(port);
            Server.Start();
            Bootstrap = Player.Scene.Build(stonies);
            // Bootstrap's own log callback replaces the one above (Unity keeps one); every error or exception
            // it gets, like every server fault, ends the game with a TerminateGameMessage.
            Bus.Subscribe<TerminateGameMessage>(each => { lock (_log) _log.Add("Terminate " + each.ErrorType + " " + (each.Error == null ? null : each.Error.message)); });
        }

        public GameServer.Server Server { get; }
        public Bootstrap Bootstrap { get; }
        public IMessageBus Bus => Service<IMessageBus>();
        public Instance Own => Service<IInstanceManager>().Own;

        public T Service<T>() => ServiceLocator.Instance.GetService<T>();

        /// <summary>Reads the server's state under its lock, as the server thread handles a call.</summary>
        public T OnServer<T>(Func<GameServer.GameState, T> read) { lock (Server.State) return read(Server.State); }

        /// <summary>Changes the server's state under its lock, as the server thread handles a call.</summary>
        public void OnServer(Action<GameServer.GameState> change) { lock (Server.State) change(Server.State); }

        /// <summary>The popups the game asks for from now on.</summary>
        public List<ShowPopupMessage> Popups()
        {
            var shown = new List<ShowPopupMessage>();
            Bus.Subscribe<ShowPopupMessage>(shown.Add);
            return shown;
        }

        /// <summary>
        /// Presses a button of a popup as the player would: its handler gets the popup it belongs to (the given
        /// notification, e.g. one the player filled in, or else one holding the popup's data).
        /// </summary>
        public static void Click(ShowPopupMessage popup, int button = 0, INotification notification = null)
        {
            var each = popup.Buttons.ElementAt(button);
            each.Notification = notification ?? new Shown(popup.Data);
            typeof(NotificationButton).GetMethod("OnClickHandler", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(each, null);
        }

        /// <summary>A popup as the popup manager hands it to its buttons.</summary>
        public sealed class Shown : INotification
        {
            private INotificationData _data;
            public Shown(INotificationData data) { _data = data; }
            public int NotificationId { get; set; }
            public int Id { get; set; }
            public float Delay { get { return 0; } }
            public void SetData(INotificationData data) { _data = data; }
            public INotificationData GetData() { return _data; }
            public void Close() { }
            public void AddButtons(IEnumerable<NotificationButton> buttons) { }
        }

        /// <summary>A UI widget of a scene the tests build, under the given parent.</summary>
        public static T Widget<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent;
            return go.AddComponent<T>();
        }

        /// <summary>Errors and exceptions logged so far (each one ends the game outside the editor).</summary>
        public IEnumerable<string> Errors { get { lock (_log) return _log.Where(each => !each.StartsWith("Log ") && !each.StartsWith("Warning ")).ToList(); } }

        /// <summary>Runs frames of 1/30 s until the condition holds; false after the given real seconds.</summary>
        public bool RunUntil(Func<bool> condition, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                FrameLoop.Tick(1f / 30);
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Starts the game and runs it until every service is initialized and the own park is loaded.</summary>
        public Game Started()
        {
            var ready = RunUntil(() => Service<IInitializer>().AllInitialized && Own != null && Own.EntityManager.GetEntities().Any());
            Assert.True(ready, "the game did not start: " + string.Join("\n", Errors));
            return this;
        }

        public void Dispose()
        {
            // De-initializes every service as Bootstrap does before a restart, which also clears their static state.
            Bus.Publish(new DeInitializeApplicationMessage(this));
            FrameLoop.Reset();
            Server.Stop();
            Directory.Delete(_resources, true);
        }
    }
}
