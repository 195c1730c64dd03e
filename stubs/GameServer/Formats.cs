// Stand-in for the game's server: turns the state into the JSON shapes the client's response classes read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Formats
    {
        public static readonly Dictionary<string, string> TemplateField = new Dictionary<string, string>
        {
            ["animals"] = "animal_id", ["buildings"] = "building_id", ["decorations"] = "decoration_id",
            ["enclosures"] = "enclosure_id", ["enclosureObjects"] = "enclosure_object_id", ["npcs"] = "npc_id",
        };

        // "yyyy-MM-dd HH:mm:ss": an ISO "T" date would be turned into a Date token by the JSON reader,
        // which the client's hand-written converters (VOAnimalConverter born/adult_date) skip.
        public static string Date(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        /// <summary>
        /// A VOCard as VOCardConverter reads it: flat, scalar values only (a nested object or array
        /// would end its token loop early); the count is included when given.
        /// </summary>
        // cards in one stack: the client divides a card's sell price ("normalized") and release xp by it
        public const int StackSize = 1;

        public static int SellPrice(Card c) { return c.Price / 2; }

        public static JObject Card(Card c, int? count = null)
        {
            var o = new JObject
            {
                ["id"] = c.Id, ["name"] = c.Name, ["type"] = c.Type, ["placement_xp"] = c.PlacementXp, ["exclude_terrain_type"] = 0,
                ["category"] = c.Category, ["rarity"] = c.Rarity, ["stack_size"] = StackSize, ["unique"] = c.Unique ? "1" : "0",
                ["in_shop"] = "1", ["in_trade"] = "1", ["dimension"] = c.Dimension, ["free_space"] = c.FreeSpace,
                ["price_id"] = 1000 + c.Id, ["currency"] = c.Currency, ["price"] = c.Price, ["level"] = c.Level,
                ["normalized"] = SellPrice(c),
            };
            if (count.HasValue)
            {
                o["count"] = count.Value;
                o["last_action"] = 0;
                o["xp_count"] = 0;
            }
            foreach (var p in c.Info.Properties()) o[p.Name] = p.Value;
            return o;
        }

        public static JObject CardCount(GameState s, int cardId)
        {
            var c = s.GetCard(cardId);
            return c == null ? new JObject { ["id"] = cardId, ["count"] = s.CountOf(cardId) } : Card(c, s.CountOf(cardId));
        }

        /// <summary>
        /// A template as the VO*TemplateConverters read it: every value as a string (their string
        /// branches cover every field, the number branches do not).
        /// </summary>
        public static JObject Template(Template t)
        {
            var o = new JObject { ["id"] = Str(t.Id), ["card_id"] = Str(t.CardId) };
            o[t.Kind == "attachments" ? "ground_type" : "game_object_type"] = t.Type;
            foreach (var p in t.Extra.Properties()) o[p.Name] = p.Value.Type == JTokenType.String ? p.Value : Str(p.Value);
            return o;
        }

        private static string Str(object v) { return Convert.ToString(v is JValue jv ? jv.Value : v, CultureInfo.InvariantCulture); }

        public static JObject Entity(Entity e)
        {
            var o = new JObject { ["id"] = e.Id, ["cell_x"] = e.X, ["cell_y"] = e.Y, ["flipped"] = e.Flipped, [TemplateField[e.Kind]] = e.TemplateId };
            if (e.Kind == "animals" || e.Kind == "enclosureObjects") o["enclosure_instance_id"] = e.EnclosureId ?? 0;
            CopyPublic(e.Extra, o);
            if (e.Extra["_done"] != null) o["completion_delta_time"] = Remaining(e);
            if (e.Extra["_next_acc"] != null) o["next_acc_delta_time"] = Remaining(e, "_next_acc");
            if (e.Kind == "npcs") o["cooldown_expires_delta"] = Remaining(e, "_cooldown");
            return o;
        }

        // seconds until a building under construction is finished (0 when finished), or until another time of the entity
        public static int Remaining(Entity e, string time = "_done") { return SecondsLeft(e.Extra[time]); }

        /// <summary>Whole seconds until a time the server keeps (UTC), 0 when none or past.</summary>
        public static int SecondsLeft(JToken time)
        {
            return time == null ? 0 : Math.Max(0, (int)Math.Ceiling(((DateTime)time - DateTime.UtcNow).TotalSeconds));
        }

        /// <summary>Copies the fields the client sees: those whose names do not start with "_" (the server's own).</summary>
        public static void CopyPublic(JObject from, JObject to)
        {
            foreach (var p in from.Properties().Where(x => !x.Name.StartsWith("_"))) to[p.Name] = p.Value;
        }

        public static JObject CompletePark(GameState s, Park p)
        {
            var paths = new JObject();
            foreach (var kv in p.Paths.OrderBy(k => k.Key.Item1).ThenBy(k => k.Key.Item2))
            {
                var x = kv.Key.Item1.ToString(CultureInfo.InvariantCulture);
                if (paths[x] == null) paths[x] = new JObject();
                paths[x][kv.Key.Item2.ToString(CultureInfo.InvariantCulture)] = new JObject { ["prototype_id"] = kv.Value };
            }
            return new JObject
            {
                ["park"] = ParkData(p),
                ["path"] = paths,
                ["animals"] = List(p, "animals"),
                ["buildings"] = List(p, "buildings"),
                ["decorations"] = List(p, "decorations"),
                ["enclosures"] = List(p, "enclosures"),
                ["EnclosureObjects"] = List(p, "enclosureObjects"),
                ["Npcs"] = List(p, "npcs"),
            };
        }

        public static JObject ParkData(Park p)
        {
            return new JObject
            {
                ["id"] = p.Id, ["cell_x"] = p.X, ["cell_y"] = p.Y, ["cell_width"] = p.Width, ["cell_height"] = p.Height,
                ["flipped"] = false, ["created"] = "2026-01-01 00:00:00", ["user_id"] = p.UserId, ["money"] = (int)p.Money,
                ["expansions"] = p.Expansions, ["waste"] = p.Waste, ["is_initialized"] = 1, ["park_data_version"] = 1, ["name"] = p.Name,
            };
        }

        private static JArray List(Park p, string kind)
        {
            return new JArray(p.Entities.Where(e => e.Kind == kind).Select(Entity));
        }

        public static JObject Balance(GameState s)
        {
            return new JObject { ["balance"] = s.Balance, ["balance_premium"] = s.Premium };
        }

        public static JObject BalanceChange(int coins, int premium)
        {
            return new JObject { ["balance_change"] = coins, ["balance_premium_change"] = premium };
        }

        /// <summary>
        /// Adds xp to the player and answers a ReceivedXp (null when nothing was granted, which the
        /// client's XpReceivedConverter also reads as "no xp").
        /// </summary>
        public static JObject GrantXp(GameState s, int amount)
        {
            if (amount <= 0) return null;
            long oldXp = s.Xp;
            int oldLevel = s.Level;
            s.Xp += amount;
            while (s.Xp >= GameState.LevelXp(s.Level + 1)) s.Level++;
            var storyTasks = new JArray();
            if (s.Level > oldLevel) storyTasks = LevelUp(s, oldLevel);
            return new JObject
            {
                ["xp_granted"] = amount, ["xp"] = oldXp, ["level"] = oldLevel, ["new_xp"] = s.Xp, ["new_level"] = s.Level,
                ["level_up"] = s.Level > oldLevel,
                ["current_level_xp"] = new JObject { ["level"] = s.Level, ["xp_needed"] = GameState.LevelXp(s.Level) },
                ["next_level_xp"] = new JObject { ["level"] = s.Level + 1, ["xp_needed"] = GameState.LevelXp(s.Level + 1) },
                ["story_tasks"] = storyTasks,
                ["Rewards"] = new JArray(),
            };
        }

        /// <summary>
        /// A level up: the money of each new level (as user.getLevelUnlockRewards shows it), the
        /// level-up popup (backend notification 131, params.result = LevelUpInfo) and the story tasks
        /// of the new levels, given to the player (answered as granted_xp.story_tasks, each with a
        /// "new story task" popup, backend notification 160).
        /// </summary>
        private static JArray LevelUp(GameState s, int oldLevel)
        {
            var storyTasks = new JArray();
            foreach (var story in s.StoryTasks.Where(t => (int)t["level"] > oldLevel && (int)t["level"] <= s.Level))
            {
                var subs = new JArray();
                foreach (var sub in s.StorySubTasks.Where(t => (int)t["story_task_id"] == (int)story["id"]))
                {
                    var parts = ((string)sub["task"]).Split(':');
                    var user = new JObject
                    {
                        ["id"] = s.NextId(), ["user_id"] = s.UserId, ["story_sub_task_id"] = sub["id"], ["count"] = (int)SocialHandlers.Progress(s, (string)sub["task"]),
                        ["read"] = false, ["was_fullfilled"] = false, ["sub_task_done"] = false, ["progress"] = 0, ["target"] = int.Parse(parts[parts.Length - 1]),
                    };
                    s.UserSubTasks.Add(user);
                    subs.Add(user.DeepClone());
                }
                storyTasks.Add(new JObject { ["story_task_id"] = story["id"], ["sub_tasks"] = subs });
                Notices.Add(s, 160, new JObject { ["story_task_id"] = story["id"] });
            }
            int money = 0;
            for (int level = oldLevel + 1; level <= s.Level; level++) money += GameState.LevelMoney(level);
            s.Balance += money;
            var cards = new JArray(s.Cards.Where(c => c.Level > oldLevel && c.Level <= s.Level).Select(c => new JObject { ["id"] = c.Id }));
            var result = new JObject { ["new_level"] = s.Level, ["money_granted"] = money, ["premium_granted"] = 0, ["cards"] = cards, ["rewards"] = new JArray() };
            Notices.Add(s, Notices.LevelUpType, new JObject { ["result"] = result, ["old_level"] = oldLevel });
            Notices.Log(s, "level_up", new JObject { ["level"] = s.Level.ToString() });
            return storyTasks;
        }

        public static JObject Price(int id, int price, string currency, int minLevel, string identifier = null)
        {
            var o = new JObject { ["price_id"] = id, ["price"] = price, ["normalized"] = 0, ["min_level"] = minLevel, ["currency"] = currency };
            if (identifier != null) o["identifier"] = identifier;
            return o;
        }

        /// <summary>
        /// A PaymentResponse: Result 0 (Success) / 1 (Fault), the new balance, error_reason
        /// (PaymentFailure: 0 None, 1 Level, 2 Balance, 3 BalancePremium, 4 Invalid) and the data.
        /// </summary>
        public static JObject Payment(GameState s, int failure, string dataKey = null, JToken data = null, string detail = "")
        {
            var o = new JObject { ["result"] = failure == 0 ? 0 : 1, ["balance"] = Balance(s), ["detail"] = detail, ["error_reason"] = failure };
            if (dataKey != null && data != null) o[dataKey] = data;
            return o;
        }
    }
}
