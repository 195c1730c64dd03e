/*
 * Runs end-to-end scenarios for mini tasks, story tasks, achievements, statistics, levels and
 * settings against a Game harness that pairs the client's services and scene with a GameServer
 * whose State the tests read directly. Each test seeds the server through Boot and waits with
 * RunUntil for the client to load. It then triggers an action, usually a simulation step through
 * SimTick or a direct service call. It waits again and asserts on both the server state and the
 * client's services, popups and widgets. Message subscriptions and popup lists are set up before
 * the triggering action so its results are recorded, and every test ends by checking that
 * game.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests
{
    /// <summary>Mini tasks, story tasks, achievements, statistics, level up, settings.</summary>
    public class ProgressJobTests
    {
        /// <summary>Boots with changes made first: to the server's seed (under its lock) and to the scene (its menus).</summary>
        private static Game Boot(Action<GameServer.GameState> seed = null)
        {
            // The seed runs before Started, so the client's first requests already see the seeded
            // tasks, xp or story data.
            var game = new Game();
            if (seed != null) game.OnServer(seed);
            return game.Started();
        }

        /// <summary>The game resumes: the park simulator asks the server for the next simulation step at once.</summary>
        private static void SimTick(Game game)
        {
            // Publishing the message is all that advances the park; its results arrive later and
            // are awaited with RunUntil.
            game.Bus.Publish(new GameResumedMessage(game));
        }

        private static void AddMiniTask(GameServer.GameState s, string task, int xp, int count)
        {
            // Adds catalogue task 3 with the given goal and xp. The number after the colon is
            // counted on top of the user task's count: with count 120, visitorstotal:500 needs 620
            // visitors, while visitorstotal:5 shows on the bar as 0/5.
            s.MiniTasks.Add(new JObject { ["id"] = 3, ["task"] = task, ["category"] = "care", ["xp"] = xp, ["importance"] = 1, ["condition"] = "", ["name"] = "visitors", ["image"] = "care" });
            // User task 12 links the player to task 3; its count is the starting figure the goal
            // is added to.
            s.UserTasks.Add(new JObject { ["id"] = 12, ["count"] = count, ["progress"] = 0, ["task_id"] = 3 });
        }

        private static IUserMiniTask MiniTask(Game game, int id)
        {
            var tasks = game.Service<IMiniTaskManager>().GetUserTasks();
            // Returns null both while the task list is still unloaded and when no task has that
            // id, so callers can poll it inside RunUntil.
            return tasks == null ? null : tasks.FirstOrDefault(t => t.Id == id);
        }

        private static MiniTaskViewModel[] Slots(MiniTaskBarViewModel bar)
        {
            // Inactive children are searched too and then filtered to active ones, so hidden slots
            // are not counted; order follows the hierarchy.
            return bar.Table.GetComponentsInChildren<MiniTaskViewModel>(true).Where(each => each.gameObject.activeSelf).ToArray();
        }

        [Fact]
        public void MiniTask_CountedVisitorsFinishTheTaskGrantXpAndBringANewTask()
        {
            // Clearing achievements keeps the visitorstotal:100 achievement from also finishing on
            // the next step and adding its 40 xp and 250 coins.
            using var game = Boot(s => { AddMiniTask(s, "visitorstotal:5", 20, 120); s.UserAchievements.Clear(); });
            // the task bar of the player's scene
            var bar = GameObject.Find("MiniTaskBar").GetComponent<MiniTaskBarViewModel>();
            // The bar first shows two tasks, with the added visitor task in the second slot at 0
            // of its 5 visitors.
            Assert.True(game.RunUntil(() => Slots(bar).Length == 2));
            Assert.EndsWith(" 0/5", Slots(bar)[1].TaskLabel.text);
            var popups = game.Popups();
            var done = new List<MiniTaskDoneMessage>();
            // Subscribed before the step so the done message cannot be missed.
            game.Bus.Subscribe<MiniTaskDoneMessage>(done.Add);

            SimTick(game);   // the new visitors of the next simulation step count for the task

            Assert.True(game.RunUntil(() => done.Any()), string.Join("\n", game.Errors));
            var state = game.Server.State;
            // The starting 350 xp plus the task's 20 gives 370, both on the server and in the
            // client's level provider.
            Assert.Equal(370, state.Xp);
            Assert.Equal(370, game.Service<IUserLevelProvider>().Level.Xp);
            Assert.DoesNotContain(state.UserTasks, t => (int)t["id"] == 12);
            // the server's next task takes the finished one's place on the bar, and the done popup shows
            var fresh = state.UserTasks.Single(t => (int)t["task_id"] != 1);
            // Slot order is kept: task 11 stays first and the replacement takes the second slot.
            Assert.Equal(new[] { 11, (int)fresh["id"] }, Slots(bar).Select(each => each.Task.Id));
            Assert.Contains(popups, p => p.PopupType == typeof(StandardNotification));

            // the lion task's description leads to the shop
            var navigations = new List<Navigate>();
            game.Bus.Subscribe<Navigate>(navigations.Add);
            // The handler is given the slot's Description child, the object a click on the
            // description would pass.
            bar.OnTaskDescriptionClicked(Slots(bar)[0].transform.Find("Description").gameObject);
            Assert.Contains(navigations, n => n.ScreenType.Name == "ShopWindow");
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Achievement_VisitorsReachingTheGoalFinishItWithMoneyXpAndAPopup()
        {
            using var game = Boot();
            // The achievement manager returns null until its list has loaded.
            Assert.True(game.RunUntil(() => game.Service<IAchievementManager>().GetUserAchievements() != null));
            var achievement = game.Service<IAchievementManager>().GetUserAchievements().Single();
            var popups = game.Popups();

            SimTick(game);   // visitors 120 -> more: the "visitorstotal:100" goal is reached

            // Waits for both the finished flag and a popup, since they arrive separately.
            Assert.True(game.RunUntil(() => achievement.IsFinished() && popups.Any()), string.Join("\n", game.Errors));
            var state = game.Server.State;
            Assert.NotEqual(JTokenType.Null, state.UserAchievements.Single()["finished"].Type);
            // 5000 starting coins plus the achievement's 250 gives 5250; 350 xp plus its 40 gives
            // 390.
            Assert.Equal(5250, state.Balance);
            Assert.Equal(390, state.Xp);
            Assert.Equal(5250, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
            Assert.Equal(390, game.Service<IUserLevelProvider>().Level.Xp);
            Assert.Contains(popups, p => p.PopupType.Name == "StandardNotification");
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void StoryTask_BuildingTheFlowersFinishesTheQuestShowsItsPopupAndIsRead()
        {
            // Achievements are cleared so the quest's rewards can be checked without the visitor
            // achievement's.
            using var game = Boot(s => s.UserAchievements.Clear());
            var story = game.Service<IStoryTaskManager>();
            // HasNewStoryTasks must be true at this point so the test can later see the read call
            // clear it.
            Assert.True(game.RunUntil(() => story.GetUserStorySubTasks() != null && story.HasNewStoryTasks()));
            var popups = game.Popups();
            var done = new List<StoryTaskDoneMessage>();
            var read = new List<StoryTaskReadMessage>();
            game.Bus.Subscribe<StoryTaskDoneMessage>(done.Add);
            game.Bus.Subscribe<StoryTaskReadMessage>(read.Add);

            // a flower bed (decoration 401) is built: the batch manager announces it once the server confirmed it
            var flowers = game.Service<ICardManager>().GetCard(401);
            // The built entity is the park's first existing entity, paired with card 401.
            game.Bus.Publish(new GameEntityBuiltMessage(game, game.Own.EntityManager.GetEntities().First(), flowers, true));

            Assert.True(game.RunUntil(() => done.Any() && popups.Any(p => p.PopupType == typeof(StoryTaskDoneNotification))), string.Join("\n", game.Errors));
            var state = game.Server.State;
            Assert.True((bool)state.UserSubTasks.Single()["sub_task_done"]);
            // 350 + 50 xp and 5000 + 500 coins on the server.
            Assert.Equal(400, state.Xp);
            Assert.Equal(5500, state.Balance);
            // The client's providers catch up after the server, so they are polled rather than
            // read at once.
            Assert.True(game.RunUntil(() => game.Service<IUserLevelProvider>().Level.Xp == 400 && game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default) == 5500));
            // The client's sub task is marked fulfilled as well, not only the server's row.
            Assert.True(story.GetUserStorySubTasks().Single().WasFullfilled);

            // the advisor window marks the quest read
            story.StoryTaskRead(1);
            // The read message arrives only after the server call, and then the server row's read
            // flag is set and no new story tasks remain.
            Assert.True(game.RunUntil(() => read.Any()));
            Assert.Equal(1, read.Single().TaskId);
            Assert.True((bool)state.UserSubTasks.Single()["read"]);
            Assert.False(story.HasNewStoryTasks());
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void StatisticsWindow_ShowsTheServersStatisticsAsTheyGrow()
        {
            using var game = Boot(s => s.UserAchievements.Clear());
            var statistics = game.Service<IStatistics>();
            // Statistics load asynchronously, so the window is built only once the visitors figure
            // is known.
            Assert.True(game.RunUntil(() => statistics.HasStat("visitors")));
            var go = new GameObject("StatisticsWindow");
            // Kept inactive until StatNames and ValueLabels are assigned, so nothing in the window
            // runs on activation before they are set.
            go.SetActive(false);
            var window = go.AddComponent<StatisticsWindow>();
            window.StatNames = new[] { "visitors", "zoo_extensions" };
            window.ValueLabels = new[] { new GameObject("a").AddComponent<UILabel>(), new GameObject("b").AddComponent<UILabel>() };
            go.SetActive(true);
            Assert.EndsWith(": " + statistics.GetStatValue("visitors"), window.ValueLabels[0].text);
            // zoo_extensions has no value yet and is shown as 0.
            Assert.EndsWith(": 0", window.ValueLabels[1].text);

            // new visitors come with the next simulation step; a park expansion is read back from the server
            var before = statistics.GetStatValue("visitors");
            SimTick(game);
            // The server value changes without a simulation step, so RefreshStat is what carries
            // it to the client.
            game.OnServer(s => s.Statistics["zoo_extensions"] = 1);
            statistics.RefreshStat("zoo_extensions");
            Assert.True(game.RunUntil(() => statistics.GetStatValue("visitors") > before && statistics.GetStatValue("zoo_extensions") == 1));
            // The client's figure must equal the server's, since the server judges tasks against
            // its own count.
            Assert.Equal(game.OnServer(s => s.Statistics["visitors"]), statistics.GetStatValue("visitors"));   // tasks are judged on the shown figure
            go.SetActive(false);
            // The window is switched off and on before the labels are checked again, which makes
            // it show the new figures.
            go.SetActive(true);
            Assert.EndsWith(": " + statistics.GetStatValue("visitors"), window.ValueLabels[0].text);
            Assert.EndsWith(": 1", window.ValueLabels[1].text);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void LevelUp_XpOverTheBoundaryRaisesTheLevelShowsItsPopupAndPreviewsTheNextLevel()
        {
            MainMenu menu = null;
            // 10 xp short of level 4; the main scene's menu (with the level bar) is there from the start
            // a quest for level 4: its sub task is given with the level
            using var game = Boot(s =>
            {
                // 590 plus the achievement's 40 gives 630, which crosses the level 4 boundary at
                // 600.
                s.Xp = 590;
                // Story task 2 is tied to level 4, so reaching that level should give the player
                // its sub task.
                s.StoryTasks.Add(new JObject { ["id"] = 2, ["name"] = "story_lions", ["xp"] = 80, ["level"] = 4, ["reward"] = "", ["character"] = "advisor" });
                s.StorySubTasks.Add(new JObject { ["id"] = 2, ["story_task_id"] = 2, ["task"] = "build:animal:101:1", ["name"] = "story_build_lion", ["progress_dependent"] = false });
                menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            });
            var levelUps = new List<LevelUp>();
            game.Bus.Subscribe<LevelUp>(levelUps.Add);
            var popups = game.Popups();
            Assert.True(game.RunUntil(() => game.Service<IAchievementManager>().GetUserAchievements() != null));

            SimTick(game);   // the achievement grants 40 xp

            Assert.True(game.RunUntil(() => levelUps.Any() && popups.Any(p => p.PopupType == typeof(LevelUpNotification))), string.Join("\n", game.Errors));
            var state = game.Server.State;
            Assert.Equal(4, state.Level);
            Assert.Equal(4, game.Service<IUserLevelProvider>().Level.Level);
            // The LevelUp message carries the level that was left, 3.
            Assert.Equal(3, levelUps.Single().OldLevel);
            var data = (LevelUpNotificationData)popups.First(p => p.PopupType == typeof(LevelUpNotification)).Data;
            Assert.Equal(4, data.LevelRewards.NewLevel);
            Assert.Equal(2000, data.LevelRewards.Money);
            // 5000 starting coins, 250 from the achievement and 2000 from the level 4 reward.
            Assert.Equal(5000 + 250 + 2000, state.Balance);
            Assert.True(game.RunUntil(() => game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default) == state.Balance));
            // the level's quest: on the server, in the advisor's list, and its popup
            var quest = state.UserSubTasks.Single(u => (int)u["story_sub_task_id"] == 2);
            Assert.Contains(game.Service<IStoryTaskManager>().GetUserStorySubTasks(), u => u.Id == (int)quest["id"]);
            Assert.Contains(game.Service<IStoryTaskManager>().GetUnlockedTasks(), info => info.Task.Id == 2);
            Assert.True(game.RunUntil(() => popups.Any(p => p.PopupType == typeof(StoryTaskReceivedNotification))));

            // the level bar: what level 5 brings
            menu.OnLevelBarClicked();
            Assert.True(game.RunUntil(() => popups.Any(p => p.PopupType == typeof(LevelUpPreviewNotification))));
            var preview = (LevelUpPreviewNotificationData)popups.Single(p => p.PopupType == typeof(LevelUpPreviewNotification)).Data;
            Assert.Equal(5, preview.PreviewRewards.NewLevel);
            Assert.Empty(game.Errors);
        }

        /// <summary>The main scene's popup layer holding the game settings popup, and the settings window.</summary>
        private static (SettingsWindow, GameSettingsNotification) SettingsScene()
        {
            var layer = new GameObject("Popups");
            // The layer stays inactive while the popup and its widgets are wired, and is activated
            // at the end, so the manager and popup start with all fields set.
            layer.SetActive(false);
            var manager = layer.AddComponent<PopupManager>();
            manager.ModalOverlay = Game.Widget<UIPanel>("Overlay");
            var popupGo = new GameObject("GameSettings");
            popupGo.transform.parent = layer.transform;
            // The popup object starts hidden; the settings test expects it shown on request and
            // hidden again after saving.
            popupGo.SetActive(false);
            var popup = popupGo.AddComponent<GameSettingsNotification>();
            popup.Manager = manager;
            popup.Title = Game.Widget<UILabel>("Title", popupGo.transform);
            popup.VisitorsNone = Game.Widget<UIToggle>("None", popupGo.transform);
            popup.VisitorsMedium = Game.Widget<UIToggle>("Medium", popupGo.transform);
            popup.VisitorsHigh = Game.Widget<UIToggle>("High", popupGo.transform);
            popup.Effects = Game.Widget<UIToggle>("Effects", popupGo.transform);
            popup.Music = Game.Widget<UIToggle>("Music", popupGo.transform);
            popup.BlockMiniquests = Game.Widget<UIToggle>("Miniquests", popupGo.transform);
            popup.BlockInvites = Game.Widget<UIToggle>("Invites", popupGo.transform);
            popup.ButtonContainer = Game.Widget<GalsaNia.Scripts.Layout.LayoutGroup>("Buttons", popupGo.transform);
            // Button prefab with a Label child; the settings test waits until two buttons exist in
            // ButtonContainer and uses the first one as save.
            popup.ButtonPrefab = Game.Widget<UIButton>("Button").gameObject;
            Game.Widget<UILabel>("Label", popup.ButtonPrefab.transform);
            layer.SetActive(true);

            var avatars = new GameObject("Avatars");
            avatars.AddComponent<UIPanel>();
            var pages = Game.Widget<UICenterOnChild>("Pages", avatars.transform).gameObject;
            new GameObject("Page").transform.parent = pages.transform;
            pages.AddComponent<UpdatableWrapContent>();
            var windowGo = new GameObject("SettingsWindow");
            // Same pattern as the layer: fields are assigned while inactive, then it is activated.
            windowGo.SetActive(false);
            var window = windowGo.AddComponent<SettingsWindow>();
            window.SwipeListConfig = avatars.AddComponent<SwipeListConfig>();
            // Six avatars per page on the swipe list the window is given.
            window.SwipeListConfig.ItemsPerPage = 6;
            window.LayoutGroup = Game.Widget<GalsaNia.Scripts.Layout.LayoutGroup>("Layout", windowGo.transform);
            windowGo.SetActive(true);
            return (window, popup);
        }

        [Fact]
        public void Settings_SavedSettingsAndANewPasswordReachTheServer()
        {
            using var game = Boot(s => s.UserAchievements.Clear());
            var (window, popup) = SettingsScene();
            var settings = game.Service<ISettingsManager>();

            // the game settings popup: medium visitors, no music, miniquest popups and invites blocked
            window.OnGameSettingsClicked();
            // Waits for the popup to be shown and for both of its buttons to be built.
            Assert.True(game.RunUntil(() => popup.gameObject.activeSelf && popup.ButtonContainer.transform.childCount == 2));
            // High visitors is the loaded setting before the changes.
            Assert.True(popup.VisitorsHigh.value);
            popup.VisitorsHigh.value = false;
            popup.VisitorsMedium.value = true;
            popup.Music.value = false;
            popup.BlockMiniquests.value = true;
            popup.BlockInvites.value = true;
            var save = popup.ButtonContainer.transform.GetChild(0).gameObject;
            // Calls the first button's click handler directly, as NGUI's event listener would on a
            // tap.
            UIEventListener.Get(save).onClick(save);

            // Popups are collected only from here on, so the save itself is not counted.
            var popups = game.Popups();
            // The correct current password lets the password change go through.
            settings.ChangePassword("secret", "n3w");
            // ChangeEmail is given n3w, the password just set, so it depends on the password
            // change being applied first.
            settings.ChangeEmail("keeper@zoo.example", "n3w");
            settings.ChangeAvatar(102);   // the settings window sends the picked avatar when it closes

            Assert.True(game.RunUntil(() => popups.Any() && game.Server.State.Email == "keeper@zoo.example" && settings.Settings.Email == "keeper@zoo.example"), string.Join("\n", game.Errors));
            var state = game.Server.State;
            Assert.False(popup.gameObject.activeSelf);
            // Medium maps to visitor cap 2, animations stay on, blocked miniquests give
            // notification filter 1, and blocked invites give invite_enabled false.
            Assert.Equal(2, (int)state.Settings["graphic_settings_visitor_cap"]);
            Assert.False((bool)state.Settings["graphic_settings_animations_off"]);
            Assert.Equal(1, (int)state.Settings["popup_notification_filter"]);
            Assert.False((bool)state.Settings["invite_enabled"]);
            Assert.Equal(VisitorCap.Medium, settings.Settings.VisitorCapLevel);
            // Volumes are stored locally in PlayerPrefs: music off gives 0, and the untouched
            // effects toggle keeps sound at 1.
            Assert.Equal(0f, PlayerPrefs.GetFloat("mfzm_music"));
            Assert.Equal(1f, PlayerPrefs.GetFloat("mfzm_sound"));
            Assert.Equal("n3w", state.Password);
            Assert.Equal(102, state.AvatarId);
            Assert.Equal(102, settings.Settings.AvatarId);
            Assert.Equal("ShowTextMessage", popups.Single().GetType().Name);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void TaskRules_RemovingTrashCountsPickedAndEmptiedTrashOnlyAndTheServerRefusesAnUnmetTask()
        {
            // A goal of 500 on a count of 120 is far beyond the visitors the server will have
            // counted.
            using var game = Boot(s => { AddMiniTask(s, "visitorstotal:500", 20, 120); s.UserAchievements.Clear(); });
            Assert.True(game.RunUntil(() => MiniTask(game, 12) != null));
            var statistics = game.Service<IStatistics>();
            // A separate removetrash:3 task, built only to test which statistics move it.
            var trash = game.Service<ITaskFactory>().CreateTask("removetrash:3", 0, 0);
            var fulfilled = 0;
            trash.OnTaskFullfilled += (sender, args) => fulfilled++;

            // Visitors do not count toward trash removal.
            statistics.IncrementStat("visitors", 50);
            Assert.Equal(0, trash.CurrentProgress);
            statistics.IncrementStat("trash_picked", 1);
            statistics.IncrementStat("trashcans_emptied", 1);
            // Picked trash and emptied trash cans each add one.
            Assert.Equal(2, trash.CurrentProgress);
            Assert.Equal(0, fulfilled);
            statistics.IncrementStat("trash_picked", 1);
            // The third unit reaches the goal of 3 and raises OnTaskFullfilled once.
            Assert.Equal(1, fulfilled);

            // the client asks for the visitors task although the server counted fewer than the 120 + 500 visitors it needs
            var counted = game.OnServer(s => (int)s.Statistics["visitors"]);
            // Asks the server to judge task 12 now, before its goal is met.
            game.Service<TaskService>().EvaluateUserTask(12);
            var task = MiniTask(game, 12);
            // The server answers with its own count as progress, so the client's progress ends
            // equal to the server's visitor statistic.
            Assert.True(game.RunUntil(() => task.Task.CurrentProgress == counted), string.Join("\n", game.Errors));
            Assert.False(task.Task.IsFinished);
            // The xp stays at the starting 350 and the task remains assigned.
            Assert.Equal(350, game.Server.State.Xp);
            Assert.Contains(game.Server.State.UserTasks, t => (int)t["id"] == 12);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void SettingsRule_AWrongPasswordIsRefusedAndTheRightOneDeletesTheAccount()
        {
            using var game = Boot(s => s.UserAchievements.Clear());
            var settings = game.Service<ISettingsManager>();
            var popups = game.Popups();

            // Each call uses a wrong password and gets an error popup, so the wait counts three.
            settings.ChangePassword("wrong", "n3w");
            settings.ChangeEmail("keeper@zoo.example", "wrong");
            settings.DeleteAccount("wrong");
            Assert.True(game.RunUntil(() => popups.Count == 3), string.Join("\n", game.Errors));
            Assert.All(popups, p => Assert.IsType<ShowErrorMessage>(p));
            var state = game.Server.State;
            // None of the refused calls changed the server or the client.
            Assert.Equal("secret", state.Password);
            Assert.Equal("player@example.com", state.Email);
            Assert.Equal("player@example.com", settings.Settings.Email);
            Assert.False(state.AccountDeleted);

            // With the correct password the deletion goes through and a text popup follows.
            settings.DeleteAccount("secret");
            Assert.True(game.RunUntil(() => popups.Count == 4));
            Assert.IsType<ShowTextMessage>(popups[3]);
            // state was read before this call and still shows the change, so it is the server's
            // live state object.
            Assert.True(state.AccountDeleted);
            Assert.Empty(game.Errors);
        }
    }
}
