using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests
{
    /// <summary>Jobs 22-27: mini tasks, story tasks, achievements, statistics, level up, settings.</summary>
    public class ProgressJobTests
    {
        /// <summary>Boots with a change to the server's seed made first (under the server's lock).</summary>
        private static Game Boot(Action<GameServer.GameState> seed = null)
        {
            var game = new Game();
            if (seed != null) lock (game.Server.State) seed(game.Server.State);
            return game.Started();
        }

        /// <summary>Popups shown from now on.</summary>
        private static List<ShowPopupMessage> Popups(Game game)
        {
            var list = new List<ShowPopupMessage>();
            game.Bus.Subscribe<ShowPopupMessage>(list.Add);
            return list;
        }

        /// <summary>The game resumes: the park simulator asks the server for the next simulation step at once.</summary>
        private static void SimTick(Game game)
        {
            game.Bus.Publish(new GameResumedMessage(game));
        }

        private static void AddMiniTask(GameServer.GameState s, string task, int xp, float count)
        {
            s.MiniTasks.Add(new JObject { ["id"] = 3, ["task"] = task, ["category"] = "care", ["xp"] = xp, ["importance"] = 1, ["condition"] = "", ["name"] = "task_visitors", ["image"] = "care" });
            s.UserTasks.Add(new JObject { ["id"] = 12, ["count"] = count, ["progress"] = 0, ["task_id"] = 3 });
        }

        private static IUserMiniTask MiniTask(Game game, int id)
        {
            var tasks = game.Service<IMiniTaskManager>().GetUserTasks();
            return tasks == null ? null : tasks.FirstOrDefault(t => t.Id == id);
        }

        [Fact]
        public void MiniTask_CountedVisitorsFinishTheTaskGrantXpAndBringANewTask()
        {
            using var game = Boot(s => { AddMiniTask(s, "visitorstotal:5", 20, 120); s.UserAchievements.Clear(); });
            Assert.True(game.RunUntil(() => MiniTask(game, 12) != null));
            var popups = Popups(game);
            var done = new List<MiniTaskDoneMessage>();
            game.Bus.Subscribe<MiniTaskDoneMessage>(done.Add);

            SimTick(game);   // the new visitors of the next simulation step count for the task

            Assert.True(game.RunUntil(() => done.Any()), string.Join("\n", game.Errors));
            var state = game.Server.State;
            Assert.Equal(370, state.Xp);
            Assert.Equal(370, game.Service<IUserLevelProvider>().Level.Xp);
            Assert.DoesNotContain(state.UserTasks, t => (int)t["id"] == 12);
            Assert.Null(MiniTask(game, 12));
            // the server's next task is on the bar, and the done popup shows the task
            var fresh = state.UserTasks.Single(t => (int)t["task_id"] != 1);
            Assert.NotNull(MiniTask(game, (int)fresh["id"]));
            Assert.Contains(popups, p => p.PopupType.Name.Contains("Notification"));
            Assert.Empty(game.Errors);
        }
    }
}
