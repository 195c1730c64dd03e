/*
 * Runs the game's notification, popup, log, tip and error paths end to end against the game server
 * of a Game, with the UI scene's scripts built one at a time. Build makes a script's object
 * inactive, fills each empty public widget field with a child, runs the test's setup, and only
 * then activates the object so that Awake and OnEnable see a whole script. Scripts internal to the
 * game are reached by type name and field name through reflection. Each test drives frames with
 * RunUntil, reads or changes the server's state under its lock, and ends by checking that nothing
 * was logged as an error.
 */
using System.Reflection;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.SystemLog;
using GalsaNia.Quatatia.Modules.SystemLog.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Scripts.Layout;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quatatia.Tests
{
    /// <summary>
    /// Tutorial, backend notifications and popups, system log, tips, news, rating, info popup, error
    /// restart and the debug panel.
    /// </summary>
    public class NotificationJobTests
    {
        // ---- helpers: the parts of the UI scene a job's handler reads ----

        /// <summary>Gives a script every NGUI widget / layout group / GameObject field it leaves empty.</summary>
        private static T Widgets<T>(T script) where T : Component
        {
            // Looks only at public instance fields and leaves any field that is already set alone.
            foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(script) != null) continue;
                var type = field.FieldType;
                var child = new GameObject(field.Name);
                child.transform.parent = script.transform;
                // A button prefab gets both a button and a label, so each copy of it has the two
                // components a script may look up.
                if (field.Name == "ButtonPrefab") { child.AddComponent<UIButton>(); child.AddComponent<UILabel>(); }
                // A LayoutGroup field gets a UIWidget on its child before the LayoutGroup is added
                // below.
                if (type == typeof(LayoutGroup)) child.AddComponent<UIWidget>();
                if (type == typeof(GameObject)) field.SetValue(script, child);
                else if (type == typeof(Transform)) field.SetValue(script, child.transform);
                else if (type.Name.StartsWith("UI") && typeof(Component).IsAssignableFrom(type) || type == typeof(LayoutGroup))
                    field.SetValue(script, child.AddComponent(type));
            }
            return script;
        }

        /// <summary>Builds a script inactive, gives it its widgets, then activates it (Awake, OnEnable).</summary>
        private static T Build<T>(Action<T> setup = null) where T : Component
        {
            return (T)Build(typeof(T), each => setup?.Invoke((T)each));
        }

        private static Component Build(Type type, Action<Component> setup)
        {
            var go = new GameObject(type.Name);
            // Unity runs no Awake or OnEnable on an inactive object, so these wait until the
            // widgets and the setup are in place and the object is activated.
            go.SetActive(false);
            var script = Widgets(go.AddComponent(type));
            setup(script);
            go.SetActive(true);
            return script;
        }

        /// <summary>
        /// With throwOnError true, a wrong name throws at once instead of giving null.
        /// </summary>
        private static Type Internal(string name) { return typeof(Bootstrap).Assembly.GetType(name, true); }

        /// <summary>
        /// GetField finds only public fields, so a private name gives null and the call then fails
        /// with NullReferenceException.
        /// </summary>
        private static void Field(object script, string name, object value) { script.GetType().GetField(name).SetValue(script, value); }

        private static T Field<T>(object script, string name) { return (T)script.GetType().GetField(name).GetValue(script); }

        /// <summary>The UI scene's PopupManager with one (hidden) popup of each given type as its children.</summary>
        private static PopupManager Popups(params Type[] popupTypes)
        {
            var root = new GameObject("PopupManager");
            // The root stays inactive while the popups are added, so PopupManager wakes up only
            // once all of its children exist.
            root.SetActive(false);
            var manager = root.AddComponent<PopupManager>();
            // The overlay is an object of its own, outside the root, so the tests can check its
            // active state apart from the popups.
            manager.ModalOverlay = new GameObject("ModalOverlay").AddComponent<UIPanel>();
            foreach (var type in popupTypes)
            {
                var child = new GameObject(type.Name);
                // Each popup stays inactive, hidden until the manager shows it; the root being
                // activated later does not change a child's own activeSelf.
                child.SetActive(false);
                child.transform.parent = root.transform;
                var popup = child.AddComponent(type);
                // The popup's type is known only as a Type here, so its Manager link is set by
                // reflection.
                popup.GetType().GetField("Manager").SetValue(popup, manager);
                Widgets(popup);
            }
            root.SetActive(true);
            return manager;
        }

        private static T Shown<T>(PopupManager manager) where T : Component
        {
            // The search includes inactive children, and the popup counts as shown only when its
            // own object is active.
            var popup = manager.GetComponentsInChildren<T>(true).FirstOrDefault();
            return popup != null && popup.gameObject.activeSelf ? popup : null;
        }

        /// <summary>Xp granted on the server as any rewarded call does; the client reads the answer as the call's handler does.</summary>
        private static void GrantXp(Game game, int amount)
        {
            // The grant runs under the server's lock and its answer is read on the client by the
            // same converter and handler a rewarded call uses, with no request sent.
            var answer = game.OnServer(s => GameServer.Formats.GrantXp(s, amount));
            game.Service<IUserLevelProvider>().GrantedXp(GalsaNia.RemoteServices.Converter.DeserializeObject<ReceivedXp>(answer.ToString()));
        }

        // ---- 29. Tutorial ----

        [Fact]
        public void Tutorial_NewPlayerRunsTheManifestTutorialAndTheServerKeepsItsProgress()
        {
            using var game = new Game();
            var state = game.Server.State;
            // One unfinished main tutorial with no stored steps, set before login so that the
            // client starts it.
            state.Tutorials.Add(new JObject { ["type"] = "main", ["fullfilled"] = false, ["progress"] = new JArray() });
            game.Started();
            var tutorials = game.Service<ITutorialManager>();
            var miniTasks = game.Service<IMiniTaskManager>();   // started by the scene's task bar
            Assert.True(game.RunUntil(() => tutorials.TutorialsInitialized && miniTasks.GetUserTasks() != null));
            var main = tutorials.GetTutorial(TutorialType.Main);
            Assert.Equal("welcome", main.CurrentStep.StepID);
            Assert.True(tutorials.InTutorial);
            // The server holds the progress, and the test waits until two steps are stored.
            Assert.True(game.RunUntil(() => game.OnServer(s => ((JArray)s.Tutorials[0]["progress"]).Count == 2)), "steps not stored");

            var finished = false;
            game.Bus.Subscribe<TutorialFinishedMessage>(each => finished = true);
            // Publishing the messages PopupManager and Navigator would send moves the tutorial on
            // without any real window.
            game.Bus.Publish(new PopupClosedMessage(this, typeof(InfoPopupNotification)));   // as PopupManager, closing a popup
            Assert.Equal("open_shop", main.CurrentStep.StepID);
            game.Bus.Publish(new WindowOpenedMessage(this, typeof(ShopWindow)));            // as Navigator, opening the shop

            Assert.True(finished);
            Assert.False(tutorials.InTutorial);
            Assert.True(game.RunUntil(() => game.OnServer(s => (bool)s.Tutorials[0]["fullfilled"])), "tutorial not finished on the server");
            game.OnServer(s => Assert.All((JArray)s.Tutorials[0]["progress"], step => Assert.True((bool)step["fullfilled"])));
            // Finishing the tutorial is expected to lead the mini-task manager to two tasks.
            Assert.True(game.RunUntil(() => miniTasks.GetUserTasks().Count() == 2), "no mini task generated");
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Tutorial_PlayerFromLevelTenSkipsTheTutorials()
        {
            using var game = new Game();
            var state = game.Server.State;
            state.Level = 10;
            // A level-10 player's xp is set to match that level, so the client gets a consistent
            // account.
            state.Xp = GameServer.GameState.LevelXp(10);
            state.Tutorials.Add(new JObject { ["type"] = "main", ["fullfilled"] = false, ["progress"] = new JArray() });
            game.Started();
            var tutorials = game.Service<ITutorialManager>();
            Assert.True(game.RunUntil(() => tutorials.TutorialsInitialized));
            Assert.False(tutorials.InTutorial);
            Assert.Null(tutorials.GetTutorial(TutorialType.Main));
            // The client marks a skipped tutorial as finished on the server too.
            Assert.True(game.RunUntil(() => game.OnServer(s => (bool)s.Tutorials[0]["fullfilled"])), "not finished on the server");
            Assert.Empty(game.Errors);
        }

        // ---- 30. Backend notifications and popups ----

        [Fact]
        public void Notifications_LevelUpOnTheServerPopsUpOnceAndIsSetFetched()
        {
            using var game = new Game().Started();
            // Subscribed before the grant, so the level-up popup cannot be missed.
            var shown = game.Popups();
            var popups = Popups(typeof(StandardNotification));
            Build<MainMenu>();   // the UI scene's menu, whose level bar brings up the RewardManager (level-up popups)
            var standard = popups.GetComponentsInChildren<StandardNotification>(true)[0];
            // Each row the popup builds is a copy of this prefab, so the prefab needs its view
            // model and widgets.
            Widgets(standard.DataDisplayPrefab.AddComponent<PopupDisplayViewModel>());

            // The grant is large enough to raise the level, and the level it reached is what the
            // popup must show.
            var level = game.OnServer(s => { GameServer.Formats.GrantXp(s, 1000); return s.Level; });
            game.Service<IBackendNotificationManager>().RefreshNotifications();   // as on each simulation tick
            Func<IEnumerable<ShowPopupMessage>> levelUps = () => shown.Where(each => each.PopupType == typeof(LevelUpNotification)).ToList();
            Assert.True(game.RunUntil(() => levelUps().Any()), "no popup: " + string.Join("\n", game.Errors));
            var data = Assert.IsType<LevelUpNotificationData>(levelUps().Single().Data);
            Assert.Equal(level, data.LevelRewards.NewLevel);

            // A second poll shows nothing new; the popup's close sets the notification fetched.
            game.Service<IBackendNotificationManager>().RefreshNotifications();
            // Marking the notification as fetched removes it on the server; the wait below shows
            // the call got there.
            game.Service<IBackendNotificationManager>().SetNotificationFetched(data.Id);
            Assert.True(game.RunUntil(() => game.OnServer(s => s.Notifications.Count == 0)));
            // Single shows that the second poll did not bring up the same popup again.
            Assert.Single(levelUps());

            // PopupManager shows a popup of its scene and the close publishes PopupClosedMessage.
            Type closed = null;
            game.Bus.Subscribe<PopupClosedMessage>(each => closed = each.PopupType);
            game.Bus.Publish(new ShowTextMessage(this, "Saved", "Info", "success"));
            Assert.True(game.RunUntil(() => Shown<StandardNotification>(popups) != null), "popup not shown");
            Assert.True(popups.ModalOverlay.gameObject.activeSelf);
            Shown<StandardNotification>(popups).Close();
            Assert.Equal(typeof(StandardNotification), closed);
            // The overlay is active only while a modal popup is shown.
            Assert.False(popups.ModalOverlay.gameObject.activeSelf);
            Assert.Empty(game.Errors);
        }

        // A popup of the scene without a price display shows the value rows of each data it gets (two achievements'
        // popups one after the other, with their xp and money rows as AchievementManager gives them).
        [Fact]
        public void Notifications_APopupWithoutPriceDisplayShowsTheRowsOfEachPopup()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(StandardNotification));
            var standard = popups.GetComponentsInChildren<StandardNotification>(true)[0];
            Widgets(standard.DataDisplayPrefab.AddComponent<PopupDisplayViewModel>());
            // The rows are read again each frame, so the check always sees the grid's current
            // children.
            Func<PopupDisplayViewModel[]> rows = () => standard.DataDisplayGrid.GetComponentsInChildren<PopupDisplayViewModel>(true);

            foreach (var xp in new[] { "20", "30" })
            {
                game.Bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton("OK", null) }, new StandardNotificationData
                {
                    Title = "popup_achievement_granted_title",
                    AdditionalData = new List<PopupDisplayData>
                    {
                        new PopupDisplayData { Value = xp, ValueType = PopupDisplayData.ValueTypes.Xp },
                        new PopupDisplayData { Value = "100", ValueType = PopupDisplayData.ValueTypes.Money },
                    },
                })));
                // Two rows, where the first holds this round's xp, show that the second popup
                // replaced the rows of the first instead of adding to them.
                Assert.True(game.RunUntil(() => Shown<StandardNotification>(popups) != null && rows().Length == 2 && rows()[0].Data.Value == xp), "rows not shown: " + string.Join("\n", game.Errors));
                Shown<StandardNotification>(popups).Close();
            }
            Assert.Empty(game.Errors);
        }

        // ---- 31. System log ----

        [Fact]
        public void SystemLog_WindowListsTheServerLogPageByPage()
        {
            using var game = new Game().Started();
            // Each pass grants the total xp of the next level, with s.Level read anew after each
            // grant, which makes three level-ups and three log entries.
            game.OnServer(s => { for (var i = 0; i < 3; i++) GameServer.Formats.GrantXp(s, (int)GameServer.GameState.LevelXp(s.Level + 1)); });

            // SystemLogWindow is internal to the game: its inspector fields and button handler are reached by name.
            var window = Build(Internal("GalsaNia.Quatatia.Modules.SystemLog.Scripts.SystemLogWindow"), each =>
            {
                // Set before activation, so the window pages as it loads: 3 entries at 2 a page
                // make 2 pages, hence "1/2".
                Field(each, "MaxRows", 2);
                var entry = new GameObject("Entry");
                Widgets(entry.AddComponent<LogEntryViewModel>());
                Field(each, "EntryPrefab", entry);
            });
            var pager = Field<UILabel>(window, "PagerLabel");
            Assert.True(game.RunUntil(() => pager.text == "1/2"), "log not shown: " + pager.text);
            var rows = Field<UITable>(window, "EntryList").GetComponentsInChildren<LogEntryViewModel>(true);
            Assert.Equal("System Notification Level Up Content", rows[0].Message.text);
            Assert.True(Field<UIButton>(window, "NextButton").isEnabled);

            // NextPage is public on an internal type and is invoked by name.
            window.GetType().GetMethod("NextPage").Invoke(window, null);
            Assert.True(game.RunUntil(() => pager.text == "2/2"));
            // Page 2 holds only the third entry, so the second row is hidden.
            Assert.False(rows[1].gameObject.activeSelf);   // the last page has one entry
            Assert.Equal(3, game.Service<ILogManager>().TotalMessages);
            Assert.Empty(game.Errors);
        }

        // ---- 32. Tips ----

        [Fact]
        public void Tips_WindowShowsTheManifestTips()
        {
            using var game = new Game().Started();
            var window = Build<TipWindow>(each =>
            {
                // Grid is a GameObject field that Widgets filled; it gets the grid and centering
                // components the window arranges its tip rows with.
                each.Grid.AddComponent<UIGrid>();
                each.Grid.AddComponent<UICenterOnChild>();
                each.Prefab = new GameObject("Tip");
                Widgets((Component)each.Prefab.AddComponent(Internal("GalsaNia.Quatatia.Modules.Tips.Scripts.TipSelectionViewModel")));
            });
            Assert.Equal("Tip Shop Title", window.TipTitle.text);
            Assert.Equal("Tip Shop Content", window.TipText.text);
            Assert.Equal(2, window.Grid.transform.childCount);               // one row per manifest tip
            Assert.Empty(game.Errors);
        }

        // ---- 33. News popup ----

        [Fact]
        public void News_ServerNewsShowsInTheNewsPopupAndOkaySetsItFetched()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(NewsPopup));
            var preview = popups.GetComponentsInChildren<NewsPopup>(true)[0].PreviewGameObject;
            preview.AddComponent<SpriteRenderer>();
            preview.AddComponent<GameEntityPreview>();
            // The server adds a closable news item with card 101 and returns its id.
            var id = game.OnServer(s => GameServer.Notices.News(s, "Zoo fair", "Lions are here", closable: true, cardId: 101));

            game.Service<IBackendNotificationManager>().RefreshNotifications();
            Assert.True(game.RunUntil(() => Shown<NewsPopup>(popups) != null && Shown<NewsPopup>(popups).Background.activeSelf), "news not shown");
            var news = Shown<NewsPopup>(popups);
            // The headline comes back wrapped in NGUI's black colour tag and its closing tag.
            Assert.Equal("[000000]Zoo fair[-]", news.HeadlineText.text);
            Assert.True(news.CloseButton.activeSelf);
            // Card 101 is shown in the preview object, which is active.
            Assert.True(preview.activeSelf);

            news.OnOkay();
            Assert.False(news.gameObject.activeSelf);
            // Okay sets the news fetched, so it leaves the server's list.
            Assert.True(game.RunUntil(() => game.OnServer(s => !s.Notifications.Any(n => (int)n["id"] == id))), "news not fetched");
            Assert.Empty(game.Errors);
        }

        // ---- 34. Rating popup ----

        [Fact]
        public void Rating_LevelSevenAsksForARatingUntilTheOptOut()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(RatingPopup));
            var shown = game.Popups();

            // Too little xp to reach the rating level, so no rating popup is asked for.
            GrantXp(game, 10);                                                        // level 3: no rating
            Assert.DoesNotContain(shown, each => each.PopupType == typeof(RatingPopup));
            GrantXp(game, (int)GameServer.GameState.LevelXp(7));                       // level 7 and more
            Assert.True(game.RunUntil(() => Shown<RatingPopup>(popups) != null), "no rating popup");

            var rating = Shown<RatingPopup>(popups);
            Assert.Equal("Label Ratingtitle", rating.TitleLabel.text);
            // Ticking the opt-out before closing stores the flag in PlayerPrefs, which each Game
            // clears when it is created.
            rating.Toggle.value = true;
            rating.OnClose();
            Assert.Equal(1, PlayerPrefs.GetInt("MFZMobile_Rating_hide"));
            shown.Clear();
            // Even the next level-up asks for no rating once the flag is set.
            GrantXp(game, (int)GameServer.GameState.LevelXp(9));
            Assert.DoesNotContain(shown, each => each.PopupType == typeof(RatingPopup));
            Assert.Empty(game.Errors);
        }

        // ---- 35. Info popup ----

        [Fact]
        public void Info_MainMenuOpensTheInfoPopupWhoseLinksOpenTheLegalPages()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(InfoPopupNotification));
            var menu = Build<MainMenu>();

            menu.OnInfoClicked();
            Assert.True(game.RunUntil(() => Shown<InfoPopupNotification>(popups) != null), "no info popup");
            var info = Shown<InfoPopupNotification>(popups);
            info.OnPrivacyClick();
            // The legal links come from the data files whose addresses point at 127.0.0.1.
            Assert.Equal("http://127.0.0.1/privacy", Application.LastOpenedUrl);
            info.OnAGBClick();
            Assert.Equal("http://127.0.0.1/terms", Application.LastOpenedUrl);
            info.Close();
            Assert.False(info.gameObject.activeSelf);
            Assert.Empty(game.Errors);
        }

        // ---- 37. Error handling and restart ----

        [Fact]
        public void ServerError_EndsInTheErrorPopupWhoseCloseRestartsTheGame()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(ErrorNotification));
            var initializer = game.Service<IInitializer>();

            // With the session ended, the next call fails on the server, and the refresh makes
            // such a call.
            game.OnServer(s => s.LoggedIn = false);   // the server ended the session
            game.Service<IBackendNotificationManager>().RefreshNotifications();
            Assert.True(game.RunUntil(() => Shown<ErrorNotification>(popups) != null), "no error popup");
            Assert.False(initializer.AllInitialized);                          // de-initialized behind the popup
            // The Terminate line comes from the Game's own bus subscription; Errors keeps every
            // line that isn't a log or a warning.
            Assert.Contains(game.Errors, each => each.StartsWith("Terminate CriticalCommunicationFault"));

            // While the popup waits for the restart, further errors bring no second popup.
            var shown = game.Popups();
            game.Bus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, new WebError { message = "later" }));
            // Runs frames for one second and ignores the result, to give a second popup time to
            // appear.
            game.RunUntil(() => false, 1);
            Assert.Empty(shown);

            // Closing the popup logs in again and initializes every service once more.
            Shown<ErrorNotification>(popups).OnClose();                          // restart: login and every service again
            Assert.True(game.RunUntil(() => initializer.AllInitialized && game.Own != null && game.Own.EntityManager.GetEntities().Any()), "no restart");
            Assert.True(game.OnServer(s => s.LoggedIn));
            Assert.Null(Shown<ErrorNotification>(popups));
        }

        [Fact]
        public void LostServer_EndsInTheConnectionErrorPopup()
        {
            using var game = new Game().Started();
            var popups = Popups(typeof(ErrorNotification));
            // With the server stopped, this call gets no answer, and that ends in the connection
            // error.
            game.Server.Stop();
            game.Service<ILogManager>().RetrieveNotifications(10, 0);
            Assert.True(game.RunUntil(() => Shown<ErrorNotification>(popups) != null), "no error popup");
            Assert.Equal("Connection Error", Shown<ErrorNotification>(popups).Title.text);
        }

        // ---- 38. Debug panel ----

        [Theory]
        [InlineData("admin", true)]
        [InlineData("user", false)]
        public void DebugPanel_OnlyAnAdminAccountGetsItAndItListsEveryCall(string role, bool access)
        {
            using var game = new Game();
            // The role is set before the login, which reads it.
            game.Server.State.Role = role;
            // Built before Started, so the panel exists when the login decides who gets access.
            var panel = Build<DebugPanel>(each =>
            {
                each.DetailTable.transform.parent = new GameObject("DetailPanel").AddComponent<UIPanel>().transform;
                each.EntryPrefab = new GameObject("Entry");
                Widgets(each.EntryPrefab.AddComponent<DebugPanelEntry>());
                each.DetailPrefab.AddComponent<UILabel>();
            });
            game.Started();
            // Access is static on Bootstrap and comes from the account's role; a plain user's run
            // ends here.
            Assert.Equal(access, Bootstrap.DebugAccess);
            if (!access) return;

            var wasActive = panel.Background.activeSelf;
            panel.ToggleActive();                                   // the "DebugPanel" button of Bootstrap.OnGUI
            Assert.NotEqual(wasActive, panel.Background.activeSelf);
            game.Service<IBackendNotificationManager>().RefreshNotifications();
            // The panel records each call the game makes, so this poll must show up as a
            // getNotifications request.
            Assert.True(game.RunUntil(() => panel.DoneRequests.Values.Any(each => each.Request.Contains("\"getNotifications\""))), "call not listed");
            var entry = panel.RequestGrid.GetComponentsInChildren<DebugPanelEntry>(true).Last();
            Assert.Contains(": {", entry.RequestLabel.text);

            entry.OnClick();                                        // details of the call: request and response
            var details = string.Concat(panel.DetailTable.GetComponentsInChildren<UILabel>(true).Select(each => each.text));
            Assert.Contains("Request: ", details);
            Assert.Contains("Response: ", details);
            panel.OnClear();
            // A destroyed Unity object compares equal to null, and Destroy takes effect only at
            // the end of a frame, so the test runs frames until the entry is gone.
            Assert.True(game.RunUntil(() => entry == null), "entry not cleared");   // destroyed at the frame's end
            Assert.Empty(game.Errors);
        }
    }
}
