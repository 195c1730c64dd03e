// Stand-in for the game's server: the util, user (account, settings, system log, tutorial) calls.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UserHandlers
    {
        /// <summary>
        /// The hash the client sends to user.validateVersion: lower-hex MD5 of the ASCII bytes of
        /// the version ("1.0.0") followed by the salt (UserManager.ValidateVersion / GetMd5Sum).
        /// </summary>
        public static string VersionHash(string version)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.ASCII.GetBytes(version + GameState.VersionSalt));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        public static void Register(Router r, GameState s)
        {
            // util: localization (client asks 1000 per chunk and stops at a shorter chunk)
            r.Add("util", "getLocalizationPart", p =>
            {
                int size = P.Int(p, 0, 1000), offset = P.Int(p, 1);
                var loca = new JObject();
                foreach (var kv in s.Loca.OrderBy(k => k.Key, StringComparer.Ordinal).Skip(offset).Take(size)) loca[kv.Key] = kv.Value;
                return new JObject { ["checksum_matches"] = false, ["checksum"] = "loca-" + s.Loca.Count, ["loca"] = loca };
            });
            r.Add("util", "getLocalization", p =>
            {
                var key = P.Str(p, 0, "");
                string value;
                if (!s.Loca.TryGetValue(key, out value)) value = key;
                return new JObject { ["hash"] = key, ["value"] = value };
            });
            r.Add("util", "getGameConstantsTable", p =>
            {
                var o = new JObject();
                foreach (var kv in s.Constants) o[kv.Key] = new JArray(JToken.FromObject(kv.Value));
                return o;
            });
            r.Add("Util", "throwException", p =>
            {
                var data = P.At(p, 1) as JObject;
                Console.WriteLine("  client error report: " + (data != null ? (string)data["Message"] : "?"));
                return true;
            });

            // user: version, login, account
            r.Add("user", "validateVersion", p => P.Str(p, 0) == VersionHash(GameState.AcceptedVersion));
            r.Add("user", "loginAction", p =>
            {
                s.LoggedIn = !string.IsNullOrEmpty(P.Str(p, 0));
                return s.LoggedIn ? 1 : 0;
            });
            r.Add("user", "validateLogin", p =>
            {
                s.LoggedIn = P.Str(p, 0) == s.UserName || P.Str(p, 1) == "tutorial";
                return s.LoggedIn ? 1 : -1;
            });
            r.Add("user", "getAccountSettings", p =>
            {
                var o = new JObject { ["id"] = s.UserId, ["email"] = s.Email, ["role"] = s.Role, ["username"] = s.UserName, ["avatar_id"] = s.AvatarId };
                foreach (var prop in s.Settings.Properties()) o[prop.Name] = prop.Value;
                o["username_validated"] = s.UsernameValidated;
                o["HasPaidPremium"] = false;
                return o;
            });
            r.Add("user", "getLevelInfo", p => new JObject
            {
                ["level"] = s.Level, ["xp"] = s.Xp, ["current_level_xp"] = GameState.LevelXp(s.Level), ["next_level_xp"] = GameState.LevelXp(s.Level + 1),
            });
            r.Add("user", "getBalance", p => Formats.Balance(s));
            r.Add("user", "getLevelUnlockRewards", p =>
            {
                var cards = new JArray(s.Cards.Where(c => c.Level == s.Level + 1).Select(c => Formats.Card(c)));
                var rewards = new JArray(new JObject { ["level"] = s.Level + 1, ["money"] = GameState.LevelMoney(s.Level + 1), ["reward"] = "" });
                return new JObject { ["old_level"] = s.Level, ["new_level"] = s.Level + 1, ["cards"] = cards, ["rewards"] = rewards };
            });
            r.Add("user", "getNotifications", p => new JArray(s.Notifications));
            r.Add("user", "setNotificationFetched", p =>
            {
                int id = P.Int(p, 0);
                var n = s.Notifications.FirstOrDefault(x => (int)x["id"] == id);
                if (n == null) return id;
                s.Notifications.Remove(n);
                var offered = (n["params"]["cards"] as JArray ?? new JArray()).Select(t => (int)t).ToList();
                // 130: the card the player chose of the offered ones; 103: the first of the friend's cards
                var chosen = P.At(p, 1) is JObject param && param["card"] != null ? (int)param["card"] : 0;
                if ((int)n["type"] == 130 && offered.Contains(chosen)) s.AddCards(chosen, 1);
                if ((int)n["type"] == 103 && offered.Count > 0) s.AddCards(offered[0], 1);
                return id;
            });
            r.Add("user", "getStatistics", p => JObject.FromObject(s.Statistics));
            r.Add("user", "getStatistic", p =>
            {
                var field = P.Str(p, 1, "");
                float v;
                s.Statistics.TryGetValue(field, out v);
                return new JObject { ["field"] = field, ["value"] = v };
            });
            r.Add("user", "getAnimalActions", p => new JArray(s.AnimalActions.Select(a => new JObject { ["action"] = a.Key.Action, ["animal_id"] = a.Key.AnimalId, ["amount"] = a.Value })));
            r.Add("user", "changeUserName", p =>
            {
                var name = (P.Str(p, 0) ?? "").Trim();
                if (name == s.UserName) return new JObject { ["username"] = name, ["success"] = false, ["state"] = "same_name" };
                if (name.Length == 0 || s.UserNamed(name) != null)
                    return new JObject { ["username"] = name, ["success"] = false, ["state"] = "user_exists" };
                s.UserName = name;
                s.UsernameValidated = true;
                return new JObject { ["username"] = name, ["success"] = true, ["state"] = "" };
            });
            r.Add("user", "getPamyentConfig", p => new JArray(
                new JObject { ["identifier"] = "premium_small", ["coins"] = 50, ["bonus"] = 0, ["isBestPrice"] = false, ["cards"] = new JArray() },
                new JObject { ["identifier"] = "premium_large", ["coins"] = 250, ["bonus"] = 25, ["isBestPrice"] = true, ["cards"] = new JArray(801) }));
            r.Add("user", "getPamyentOnceConfig", p => new JObject { ["cards"] = new JArray(801), ["coins"] = 100, ["name"] = "starter_gift" });

            // user: settings (SettingsService)
            r.Add("user", "changeEmail", p =>
            {
                bool ok = P.Str(p, 0) == s.Password && (P.Str(p, 1) ?? "").Contains("@");
                if (ok) s.Email = P.Str(p, 1);
                return new JObject { ["result"] = ok, ["email"] = s.Email };
            });
            r.Add("user", "changePassword", p =>
            {
                if (P.Str(p, 0) != s.Password) return false;
                s.Password = P.Str(p, 1);
                return true;
            });
            r.Add("user", "deleteAccount", p =>
            {
                if (P.Str(p, 0) != s.Password) return false;
                s.AccountDeleted = true;
                s.LoggedIn = false;
                return true;
            });
            r.Add("user", "changeGraphicAnimationsDisabled", p => Set(s, "graphic_settings_animations_off", P.Bool(p, 0)));
            r.Add("user", "changeGraphicVisitorCap", p => Set(s, "graphic_settings_visitor_cap", P.Int(p, 0, 3)));
            r.Add("user", "changePopupNotificationFilter", p => Set(s, "popup_notification_filter", P.Int(p, 0)));
            r.Add("user", "changeAvatar", p => { s.AvatarId = P.Int(p, 0, s.AvatarId); return true; });
            r.Add("user", "changeInvite", p => Set(s, "invite_enabled", P.Bool(p, 0)));
            r.Add("user", "changeFriendFeatureEnabled", p => Set(s, "friend_feature_enabled", P.Bool(p, 0)));

            // user: system log
            r.Add("user", "getSystemNotifications", p =>
            {
                int count = P.Int(p, 0, 20), offset = P.Int(p, 1);
                return new JObject { ["data"] = new JArray(s.SystemLog.Skip(offset).Take(count)), ["total"] = s.SystemLog.Count, ["offset"] = offset };
            });

            // User: tutorial
            r.Add("User", "getTutorialProgress", p => new JArray(s.Tutorials));
            r.Add("User", "updateTutorialProgressEntry", p =>
            {
                var entry = P.At(p, 0) as JObject;
                if (entry != null)
                {
                    var type = (string)entry["type"];
                    var tutorial = s.Tutorials.FirstOrDefault(t => (string)t["type"] == type);
                    if (tutorial == null)
                    {
                        tutorial = new JObject { ["type"] = type, ["fullfilled"] = false, ["progress"] = new JArray() };
                        s.Tutorials.Add(tutorial);
                    }
                    var steps = (JArray)tutorial["progress"];
                    var old = steps.FirstOrDefault(x => (string)x["stepID"] == (string)entry["stepID"]);
                    if (old != null) old.Remove();
                    steps.Add(entry);
                }
                return new JObject();
            });
            r.Add("User", "tutorialFinished", p =>
            {
                var type = P.Str(p, 0);
                var tutorial = s.Tutorials.FirstOrDefault(t => (string)t["type"] == type);
                if (tutorial == null) s.Tutorials.Add(tutorial = new JObject { ["type"] = type, ["progress"] = new JArray() });
                tutorial["fullfilled"] = true;
                return new JObject();
            });
            r.Add("User", "registerTutorialUser", p => s.UserName);
        }

        private static bool Set(GameState s, string key, JToken value)
        {
            s.Settings[key] = value;
            return true;
        }
    }
}
