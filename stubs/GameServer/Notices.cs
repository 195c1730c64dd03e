// Stand-in for the game's server: the notifications its state creates (user.getNotifications) and the
// system log lines that go with them (user.getSystemNotifications).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Notices
    {
        // Backend notification types the client registers handlers for (protocol §2.11).
        public const int LevelUpType = 131, NewsType = 181, NewsNotClosableType = 182;

        /// <summary>Queues a popup notification until the client sets it fetched; answers its id.</summary>
        public static int Add(GameState s, int type, JObject param)
        {
            var id = s.NextId();
            s.Notifications.Add(new JObject { ["id"] = id, ["type"] = type, ["params"] = param });
            return id;
        }

        /// <summary>Adds a line to the system log, newest first.</summary>
        public static void Log(GameState s, string type, JObject param)
        {
            s.SystemLog.Insert(0, new JObject
            {
                ["id"] = s.NextId(), ["type"] = type, ["params"] = param,
                ["created"] = Formats.Date(DateTime.UtcNow), ["viewed"] = Formats.Date(DateTime.UtcNow),
            });
        }

        /// <summary>News as an operator posts it: a popup with title, body, background image and a card to preview.</summary>
        public static int News(GameState s, string title, string body, bool closable, int cardId = 0)
        {
            return Add(s, closable ? NewsType : NewsNotClosableType,
                new JObject { ["title"] = title, ["body"] = body, ["background"] = "", ["card_id"] = cardId });
        }
    }
}
