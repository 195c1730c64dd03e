// Stand-in for the game's server: the Tasks (mini tasks), tasks (story), Achievements, friends and ignore calls.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SocialHandlers
    {
        public static void Register(Router r, GameState s)
        {
            // Tasks: the client evaluates progress itself and calls evaluateUserTask when a task is met
            r.Add("Tasks", "getTasks", p => new JArray(s.MiniTasks));
            r.Add("Tasks", "getUserTasksAndProgress", p => new JArray(s.UserTasks.Select(t => new JObject
            {
                ["user_task"] = t, ["task_done"] = false, ["progress"] = t["progress"], ["granted_xp"] = null,
            })));
            r.Add("Tasks", "evaluateUserTask", p =>
            {
                int id = P.Int(p, 1);
                var task = s.UserTasks.FirstOrDefault(t => (int)t["id"] == id);
                if (task == null) return new JObject { ["user_task_id"] = id, ["task_done"] = false, ["progress"] = 0, ["new_tasks"] = new JArray() };
                var template = s.MiniTasks.First(m => (int)m["id"] == (int)task["task_id"]);
                // a task counted on a statistic is done only when the server's own statistic has
                // grown by the target since the task was given (count)
                int progress;
                if (!Met(s, (string)template["task"], (float)task["count"], out progress))
                {
                    task["progress"] = progress - (int)task["count"];
                    return new JObject { ["user_task_id"] = id, ["task_done"] = false, ["progress"] = progress, ["new_tasks"] = new JArray() };
                }
                s.UserTasks.Remove(task);
                s.LastTaskDone = (int)template["id"];
                return new JObject
                {
                    ["user_task_id"] = id, ["task_done"] = true, ["granted_xp"] = Formats.GrantXp(s, (int)template["xp"]),
                    ["progress"] = progress, ["new_tasks"] = Generate(s),
                };
            });
            r.Add("Tasks", "generateTask", p => Generate(s));

            // tasks (story)
            r.Add("tasks", "getStoryTasksInfo", p => new JObject
            {
                ["story_tasks"] = new JArray(s.StoryTasks), ["story_sub_tasks"] = new JArray(s.StorySubTasks), ["user_sub_tasks"] = new JArray(s.UserSubTasks),
            });
            r.Add("tasks", "evaluateUserStorySubTask", p =>
            {
                int id = P.Int(p, 1);
                var sub = s.UserSubTasks.FirstOrDefault(t => (int)t["id"] == id);
                if (sub == null) throw new RpcException(404, "Unknown user story sub task " + id);
                var subTask = s.StorySubTasks.First(t => (int)t["id"] == (int)sub["story_sub_task_id"]);
                int storyId = (int)subTask["story_task_id"];
                int progress;
                if (!Met(s, (string)subTask["task"], (float)sub["count"], out progress))
                {
                    return new JObject
                    {
                        ["sub_task_done"] = false, ["user_story_sub_task_id"] = id, ["story_task_id"] = storyId, ["story_task_done"] = false, ["progress"] = progress,
                    };
                }
                sub["sub_task_done"] = true;
                sub["was_fullfilled"] = true;
                sub["progress"] = sub["target"];
                var story = s.StoryTasks.First(t => (int)t["id"] == storyId);
                bool storyDone = s.StorySubTasks.Where(t => (int)t["story_task_id"] == storyId)
                    .All(t => s.UserSubTasks.Any(u => (int)u["story_sub_task_id"] == (int)t["id"] && (bool)u["sub_task_done"]));
                int money = storyDone ? 500 : 0;
                s.Balance += money;
                // the "story task done" popup (backend notification 161) the client fetches next
                if (storyDone) Notices.Add(s, 161, new JObject { ["story_task_id"] = storyId });
                return new JObject
                {
                    ["sub_task_done"] = true, ["user_story_sub_task_id"] = id, ["completed"] = Formats.Date(DateTime.Now), ["story_task_id"] = storyId,
                    ["story_task_done"] = storyDone, ["granted_xp"] = Formats.GrantXp(s, storyDone ? (int)story["xp"] : 0),
                    ["rewards"] = new JObject { ["balance_gain"] = money, ["balance_premium_gain"] = 0, ["rewards"] = new JArray() },
                    ["progress"] = sub["progress"],
                };
            });
            r.Add("tasks", "storyTaskRead", p =>
            {
                int id = P.Int(p, 1);
                var subs = s.StorySubTasks.Where(t => (int)t["story_task_id"] == id).Select(t => (int)t["id"]).ToList();
                foreach (var sub in s.UserSubTasks.Where(u => subs.Contains((int)u["story_sub_task_id"]))) sub["read"] = true;
                return new JObject { ["story_task_id"] = id };
            });

            // Achievements
            r.Add("Achievements", "getAchievements", p => new JArray(s.Achievements));
            r.Add("Achievements", "getUserAchievementsAndProgress", p => new JArray(s.UserAchievements.Select(u => new JObject
            {
                ["user_achievement"] = u, ["was_finished"] = u["finished"].Type != JTokenType.Null, ["achievement_done"] = u["finished"].Type != JTokenType.Null,
                ["error"] = false, ["progress"] = (int)Progress(s, AchievementTask(s, u)), ["achievement_rewards"] = Rewards(0, null),
            })));
            r.Add("Achievements", "evaluateUserAchievement", p =>
            {
                int id = P.Int(p, 0);
                var u = s.UserAchievements.FirstOrDefault(x => (int)x["id"] == id);
                if (u == null) return new JObject { ["user_achievement_id"] = id, ["achievement_done"] = false, ["error"] = true, ["progress"] = 0 };
                int progress;
                if (!Met(s, AchievementTask(s, u), 0, out progress))
                    return new JObject { ["user_achievement_id"] = id, ["achievement_done"] = false, ["error"] = false, ["progress"] = progress };
                bool first = u["finished"].Type == JTokenType.Null;
                if (first) u["finished"] = Formats.Date(DateTime.Now);
                int money = first ? 250 : 0;
                s.Balance += money;
                var xp = Formats.GrantXp(s, first ? 40 : 0);
                return new JObject
                {
                    ["user_achievement_id"] = id, ["achievement_done"] = true, ["error"] = false, ["progress"] = 100,
                    ["achievement_rewards"] = Rewards(money, xp), ["granted_xp"] = xp,
                };
            });

            // friends
            r.Add("friends", "getFriends", p =>
            {
                int count = P.Int(p, 0, 50), offset = P.Int(p, 1);
                return new JObject
                {
                    ["offset"] = offset, ["total"] = s.Friends.Count, ["friend_jobs"] = s.Friends.Sum(f => f.JobsOpen),
                    ["data"] = new JArray(s.Friends.Skip(offset).Take(count).Select(f => Friend(s, f))),
                };
            });
            r.Add("friends", "getStars", p => s.Stars);
            r.Add("friends", "validateInvite", p =>
            {
                var name = P.Str(p, 0, "");
                bool isEmail = name.Contains("@");
                var user = s.UserNamed(name);
                // ValidateInviteState: 0 New, 1 Email, 2 Unknown, 4 Accepted, 6 Amount, 8 Blocked, 10 Invite
                int state = isEmail ? 1 : user == null ? 2 : s.Friends.Contains(user) ? 4 : s.Ignored.Contains(user.UserId) ? 8
                    : s.Invites.Any(i => i.User == user) ? 10 : s.Friends.Count >= (int)s.Const("max_friend_amount") ? 6 : 0;
                return new JObject { ["isEmail"] = isEmail, ["username"] = user != null ? user.Name : name, ["state"] = state, ["email"] = isEmail ? name : "" };
            });
            r.Add("friends", "createInviteByUsername", p =>
            {
                var user = s.UserNamed(P.Str(p, 0, ""));
                if (user == null || s.Friends.Contains(user) || s.Invites.Any(i => i.User == user)) return false;
                s.Invites.Add(new Invite { Id = s.NextId(), User = user, Incoming = false });
                return true;
            });
            r.Add("friends", "acceptInvite", p =>
            {
                var invite = s.Invites.FirstOrDefault(i => i.Id == P.Int(p, 0) && i.Incoming);
                // AcceptInviteResult.Reason is a ValidateInviteState: 5 Deleted, 6 Amount
                if (invite == null) return new JObject { ["success"] = false, ["reason"] = 5 };
                if (s.Friends.Count >= (int)s.Const("max_friend_amount")) return new JObject { ["success"] = false, ["reason"] = 6 };
                s.Invites.Remove(invite);
                s.Users.Remove(invite.User);
                invite.User.Id = s.NextId();
                invite.User.JobsOpen = 10;
                s.Friends.Add(invite.User);
                return new JObject { ["success"] = true, ["reason"] = 4 };
            });
            r.Add("friends", "declineInvite", p => s.Invites.RemoveAll(i => i.Id == P.Int(p, 0) && i.Incoming) > 0);
            r.Add("friends", "removeFriend", p =>
            {
                var f = s.Friends.FirstOrDefault(x => x.Id == P.Int(p, 0) || x.UserId == P.Int(p, 0));
                if (f == null) return false;
                s.Friends.Remove(f);
                s.Users.Add(f);
                return true;
            });
            r.Add("friends", "getMessages", p => Messages(s, p, 0));
            r.Add("friends", "getOutboxMessages", p => Messages(s, p, 1));
            r.Add("friends", "getUnreadMessageCount", p => Box(s, 0).Count(m => !m.Read));
            r.Add("friends", "getMessage", p =>
            {
                var m = s.Messages.FirstOrDefault(x => x.Id == P.Int(p, 0));
                if (m == null) throw new RpcException(404, "Unknown message " + P.Int(p, 0));
                m.Read = true;
                return Message(m);
            });
            r.Add("friends", "deleteMessage", p => { int id = P.Int(p, 0); s.Messages.RemoveAll(m => m.Id == id); return id; });
            r.Add("friends", "deleteMessages", p =>
            {
                var ids = (P.At(p, 0) as JArray ?? new JArray()).Select(t => (int)t).ToList();
                s.Messages.RemoveAll(m => ids.Contains(m.Id));
                return new JArray(ids);
            });
            r.Add("friends", "getFriendJobsLog", p =>
            {
                var user = s.UserById(P.Int(p, 0));
                if (user == null) throw new RpcException(404, "Unknown user " + P.Int(p, 0));
                return new JArray(user.JobsLog);
            });
            r.Add("friends", "updateNote", p =>
            {
                var f = s.Friends.FirstOrDefault(x => x.Id == P.Int(p, 0));
                if (f != null) f.Note = P.Str(p, 1, "");
                return new JObject { ["id"] = P.Int(p, 0), ["note"] = P.Str(p, 1, "") };
            });
            r.Add("friends", "createMessage", p =>
            {
                var user = s.UserNamed(P.Str(p, 0, ""));
                return Send(s, user == null ? new string[0] : new[] { user.Name }, P.Str(p, 1, ""), P.Str(p, 2, ""));
            });
            r.Add("friends", "createMultiMessage", p =>
            {
                var ids = (P.At(p, 0) as JArray ?? new JArray()).Select(t => (int)t).ToList();
                var names = s.Friends.Where(f => ids.Contains(f.UserId) || ids.Contains(f.Id)).Select(f => f.Name).ToArray();
                if (names.Length < ids.Count) names = new string[0];
                return Send(s, names, P.Str(p, 1, ""), P.Str(p, 2, ""));
            });
            r.Add("friends", "jobDone", p =>
            {
                var f = s.Friends.FirstOrDefault(x => x.UserId == P.Int(p, 0) || x.Id == P.Int(p, 0));
                if (f == null) return new JObject { ["jobs_open"] = 0, ["jobs_done"] = 0 };
                // the count is the visit's total of done jobs (those done before included)
                int n = Math.Max(0, Math.Min(P.Int(p, 3, 1), f.JobsDone + f.JobsOpen) - f.JobsDone);
                f.DoJobs(n);
                if (n > 0 && f.JobsOpen == 0) s.Stars += 1;
                return new JObject { ["jobs_open"] = f.JobsOpen, ["jobs_done"] = f.JobsDone, ["granted_xp"] = Formats.GrantXp(s, 5 * n) };
            });
            r.Add("friends", "getFriendSuggestions", p => new JObject
            {
                ["data"] = new JArray(s.Users.Where(u => !s.Ignored.Contains(u.UserId) && !s.Invites.Any(i => i.User == u))
                    .Select(u => new JObject { ["id"] = u.UserId, ["username"] = u.Name, ["level"] = u.Level, ["avatar_id"] = u.AvatarId })),
            });

            // ignore
            r.Add("ignore", "getIgnores", p => new JObject
            {
                ["offset"] = P.Int(p, 1), ["total"] = s.Ignored.Count,
                ["data"] = new JArray(s.Ignored.Skip(P.Int(p, 1)).Take(P.Int(p, 0, 20)).Select(s.UserById).Select(u => new JObject
                {
                    ["id"] = u.UserId, ["userId"] = u.UserId, ["username"] = u.Name, ["state"] = 0, ["level"] = u.Level, ["avatar_id"] = u.AvatarId, ["created"] = "2026-01-01 00:00:00",
                })),
            });
            r.Add("ignore", "createIgnoreByUsername", p =>
            {
                var user = s.UserNamed(P.Str(p, 0, ""));
                if (user == null) return new JObject { ["success"] = false, ["reason"] = "unknown user" };
                if (s.Ignored.Contains(user.UserId)) return new JObject { ["success"] = false, ["reason"] = "already ignored" };
                s.Ignored.Add(user.UserId);
                return new JObject { ["success"] = true, ["reason"] = "" };
            });
            r.Add("ignore", "removeIgnore", p => s.Ignored.Remove(P.Int(p, 0)));
        }

        // The statistics a task counts, by its first part (as the client's task handlers count them).
        private static readonly System.Collections.Generic.Dictionary<string, string[]> TaskStats = new System.Collections.Generic.Dictionary<string, string[]>
        {
            ["visitorstotal"] = new[] { "visitors" }, ["removetrash"] = new[] { "trashcans_emptied", "trash_picked" }, ["trash"] = new[] { "trash_picked" },
            ["emptycans"] = new[] { "trashcans_emptied" }, ["collect"] = new[] { "collected_money" }, ["collect_park"] = new[] { "collected_money_park" },
            ["expand"] = new[] { "zoo_extensions" },
            ["release"] = new[] { "releases" }, ["trade"] = new[] { "trades" },
        };

        private static string AchievementTask(GameState s, JObject u)
        {
            return (string)s.Achievements.First(a => (int)a["id"] == (int)u["achievement_id"])["task"];
        }

        /// <summary>The server's count for a task counted on statistics (0 for the others).</summary>
        public static float Progress(GameState s, string task)
        {
            string[] stats;
            if (!TaskStats.TryGetValue(task.Split(':')[0], out stats)) return 0;
            float sum = 0, v;
            foreach (var stat in stats) sum += s.Statistics.TryGetValue(stat, out v) ? v : 0;
            return sum;
        }

        /// <summary>
        /// Whether a task is met: one counted on statistics when they have grown by its target (last
        /// part) since count; the others (built entities...) are taken as the client reports them.
        /// </summary>
        public static bool Met(GameState s, string task, float count, out int progress)
        {
            var parts = task.Split(':');
            float target = float.Parse(parts[parts.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
            if (!TaskStats.ContainsKey(parts[0])) { progress = (int)(count + target); return true; }
            progress = (int)Progress(s, task);
            return progress >= count + target;
        }

        private static JArray Generate(GameState s)
        {
            var active = s.UserTasks.Select(t => (int)t["task_id"]).ToList();
            var template = s.MiniTasks.Where(m => !active.Contains((int)m["id"])).OrderBy(m => (int)m["id"] == s.LastTaskDone).FirstOrDefault();
            if (template == null) return new JArray();
            var task = new JObject { ["id"] = s.NextId(), ["count"] = (int)Progress(s, (string)template["task"]), ["progress"] = 0, ["task_id"] = template["id"] };
            s.UserTasks.Add(task);
            return new JArray(task);
        }

        private static JObject Rewards(int money, JObject xp)
        {
            var o = new JObject { ["rewards"] = new JArray(), ["balance_gain"] = money, ["balance_premium_gain"] = 0 };
            if (xp != null) o["granted_xp"] = xp;
            return o;
        }

        public static JObject Friend(GameState s, Friend f)
        {
            return new JObject
            {
                ["id"] = f.Id, ["state"] = 2, ["note"] = f.Note, ["occupied"] = false, ["jobs_done"] = f.JobsDone, ["jobs_open"] = f.JobsOpen,
                ["userId"] = f.UserId, ["level"] = f.Level, ["zooSize"] = f.Park.Expansions + 1, ["trading_possible"] = true,
                ["username"] = f.Name, ["avatar_id"] = f.AvatarId, ["created"] = "2026-01-01 00:00:00", ["friend_collected_star"] = f.JobsOpen == 0,
                ["animal_common"] = 0, ["animal_uncommon"] = f.Park.Entities.Count(e => e.Kind == "animals"), ["animal_rare"] = 0, ["animal_unique"] = 0,
                ["baby_common"] = 0, ["baby_uncommon"] = 0, ["baby_rare"] = 0, ["baby_unique"] = 0,
            };
        }

        private static JObject Messages(GameState s, JArray p, int box)
        {
            int count = P.Int(p, 0, 20), offset = P.Int(p, 1);
            // a count of 0 (FriendsManager.GetInboxMessages) asks for a page of the client's size (4 messages)
            if (count == 0) count = 4;
            var list = Box(s, box).OrderByDescending(m => m.Id).ToList();
            var o = new JObject { ["offset"] = offset, ["total"] = list.Count, ["data"] = new JArray(list.Skip(offset).Take(count).Select(Message)) };
            if (box == 0) o["inboxEnabled"] = true;
            return o;
        }

        // a box's messages; the inbox hides those of ignored senders
        private static System.Collections.Generic.IEnumerable<Message> Box(GameState s, int box)
        {
            var ignored = s.Ignored.Select(id => s.UserById(id).Name).ToList();
            return s.Messages.Where(m => m.Box == box && (box != 0 || !ignored.Contains(m.Sender)));
        }

        // VOMessage: type is FriendMessageState (only New = 0), messageBox is MessageBoxType (0 Inbox, 1 Outbox)
        private static JObject Message(Message m)
        {
            return new JObject
            {
                ["id"] = m.Id, ["sender"] = m.Sender, ["type"] = 0, ["created"] = Formats.Date(m.Created), ["title"] = m.Title,
                ["data"] = m.Text, ["receiver"] = m.Receiver, ["messageBox"] = m.Box,
            };
        }

        // answers a CreateMessageResult: 1 SUCCESS, 2 ERROR_UNKNOWN_RECIPIENT
        private static int Send(GameState s, string[] recipients, string subject, string text)
        {
            foreach (var name in recipients)
                s.Messages.Add(new Message { Id = s.NextId(), Sender = s.UserName, Receiver = name, Title = subject, Text = text, Box = 1 });
            return recipients.Length > 0 ? 1 : 2;
        }
    }
}
