// Stand-in for the game's server: the park calls (prototypes, complete park, park state, simulation, executeBatch).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ParkHandlers
    {
        // create/update/remove + this suffix → entity kind
        private static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Animal"] = "animals", ["Building"] = "buildings", ["Decoration"] = "decorations",
            ["Enclosure"] = "enclosures", ["EnclosureObject"] = "enclosureObjects",
        };

        public static void Register(Router r, GameState s)
        {
            r.Add("park", "getGamePrototypes", p =>
            {
                Func<string, JArray> list = kind => new JArray(s.Templates.Where(t => t.Kind == kind).Select(Formats.Template));
                return new JObject
                {
                    ["checksum_matches"] = false, ["checksum"] = "proto-" + s.Templates.Count,
                    ["buildings"] = list("buildings"), ["attachments"] = list("attachments"), ["animals"] = list("animals"),
                    ["enclosures"] = list("enclosures"), ["enclosureObjects"] = list("enclosureObjects"),
                    ["Npcs"] = list("npcs"), ["decorations"] = list("decorations"),
                };
            });
            r.Add("park", "getCompleteParkOfUser", p =>
            {
                var park = s.ParkOfUser(P.Int(p, 0, s.UserId));
                if (park == null) throw new RpcException(404, "No park for user " + P.Int(p, 0));
                return Formats.CompletePark(s, park);
            });
            r.Add("park", "getForeignParkState", p =>
            {
                var park = s.ParkOfUser(P.Int(p, 0, s.UserId));
                if (park == null) throw new RpcException(404, "No park for user " + P.Int(p, 0));
                int visitors = Visitors(park);
                return new JObject
                {
                    ["park_id"] = park.Id, ["visitors_total"] = visitors * 20, ["visitors_max"] = visitors + 20, ["visitors_current"] = visitors,
                    ["visitors_very_happy"] = visitors / 4, ["visitors_happy"] = visitors / 3, ["visitors_neutral"] = visitors / 4,
                    ["visitors_sad"] = visitors / 10, ["visitors_angry"] = visitors - visitors / 4 - visitors / 3 - visitors / 4 - visitors / 10,
                };
            });
            r.Add("park", "getParkSimulation", p => Simulate(s));
            r.Add("park", "executeBatch", p =>
            {
                var batch = P.At(p, 0) as JArray ?? new JArray();
                var results = new JArray();
                foreach (var entry in batch.OfType<JObject>()) results.Add(Execute(s, entry));
                return new JObject { ["batch_id"] = P.Str(p, 2, "main"), ["batch"] = results };
            });
        }

        private static int Visitors(Park park)
        {
            return 10 + 6 * park.Entities.Count(e => e.Kind == "animals") + 2 * park.Entities.Count(e => e.Kind == "decorations")
                   + 3 * park.Entities.Count(e => e.Kind == "buildings");
        }

        private static bool HasBuilding(GameState s, string type)
        {
            return s.Park.Entities.Any(e => e.Kind == "buildings" && (string)s.GetTemplate("buildings", e.TemplateId).Extra["building_type"] == type);
        }

        /// <summary>
        /// One simulation tick: visitors from the park contents, park income added to the park
        /// money (capped), needs of animals and plants lowered a little.
        /// </summary>
        private static JObject Simulate(GameState s)
        {
            var park = s.Park;
            int visitors = Visitors(park);
            float income = visitors * 0.5f;
            park.Money = Math.Min(park.Money + income, s.Const("park_money_cap"));
            park.Waste = Math.Min(park.Waste + visitors * 0.05f, 50f);
            foreach (var e in park.Entities)
            {
                foreach (var need in new[] { "current_food", "current_care", "current_fun", "current_water" })
                {
                    if (e.Extra[need] != null && e.Extra[need].Type == JTokenType.Float) e.Extra[need] = Math.Max(0f, (float)e.Extra[need] - 2f);
                }
            }
            int arrived = visitors / 3;
            s.Count("visitors", arrived);   // the new visitors the answer tells the client, which counts them too
            int food = HasBuilding(s, "food") ? 100 : 20, toilet = HasBuilding(s, "toilet") ? 100 : 30;
            int veryHappy = visitors / 4, happy = visitors / 3, sad = visitors / 10, angry = visitors / 20;
            return new JObject
            {
                ["visitors"] = visitors, ["unhappy_visitors_food"] = food < 50 ? visitors / 5 : 0, ["unhappy_visitors_trash"] = (int)(park.Waste / 10),
                ["unhappy_visitors_toilet"] = toilet < 50 ? visitors / 5 : 0, ["unhappy_visitors_souvenir"] = 0, ["unhappy_visitors_decoration"] = 0,
                ["unhappy_visitors_animal"] = 0, ["alltime_max_visitors"] = visitors + 20, ["total_visitors"] = (int)s.Statistics["visitors"],
                ["new_visitors"] = arrived,
                ["coverage_food"] = food, ["coverage_trash"] = 60, ["coverage_toilet"] = toilet, ["coverage_souvenir"] = 0,
                ["coverage_decoration"] = 50, ["coverage_animal"] = 80, ["coverage_administration"] = HasBuilding(s, "administration") ? 100 : 0,
                ["coverage_transport"] = HasBuilding(s, "transport") ? 100 : 0, ["coverage_breeding"] = HasBuilding(s, "breeding") ? 100 : 0,
                ["happiness"] = new JObject { ["veryhappy"] = veryHappy, ["happy"] = happy, ["neutral"] = visitors - veryHappy - happy - sad - angry, ["sad"] = sad, ["angry"] = angry },
                ["income_modifier"] = 1.0f, ["park_income"] = income, ["animal_need_modifier"] = 1.0f, ["plant_decay"] = 1.0f,
                ["trash_in_park"] = park.Waste, ["trash_fill_modifier"] = 1.0f, ["trimness_factor"] = 1.0f,
                ["absence_employee_work"] = new JObject(),
            };
        }

        /// <summary>
        /// One batch entry → one ExecutionBatchResult {action, success, card, granted_xp, balance, data, objects}.
        /// </summary>
        private static JObject Execute(GameState s, JObject entry)
        {
            var action = (string)entry["action"] ?? "";
            var result = new JObject { ["action"] = action, ["success"] = true };
            try
            {
                if (!Apply(s, action, entry, result))
                {
                    result["success"] = false;
                    Console.WriteLine("  batch action " + action + " refused");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("  batch action " + action + " failed: " + e.Message);
                result["success"] = false;
            }
            return result;
        }

        private static bool Apply(GameState s, string action, JObject a, JObject result)
        {
            var park = s.Park;
            foreach (var verb in new[] { "create", "update", "remove" })
            {
                string kind;
                if (action.StartsWith(verb, StringComparison.Ordinal) && Kinds.TryGetValue(action.Substring(verb.Length), out kind))
                {
                    if (verb == "create") return Create(s, kind, a, result);
                    var entity = Find(park, kind, (int?)a["id"]);
                    if (entity == null) return false;
                    if (verb == "update")
                    {
                        entity.X = (int?)a["cell_x"] ?? entity.X;
                        entity.Y = (int?)a["cell_y"] ?? entity.Y;
                        entity.Flipped = Flag(a["flipped"], entity.Flipped);
                        CopyExtras(entity, a);
                        result["data"] = Formats.Entity(entity);
                        return true;
                    }
                    // remove: the card goes back to the library; contained animals/objects of an enclosure too
                    var removed = new List<Entity> { entity };
                    if (kind == "enclosures") removed.AddRange(park.Entities.Where(e => e.EnclosureId == entity.Id));
                    var cards = new JArray();
                    foreach (var e in removed)
                    {
                        park.Entities.Remove(e);
                        var t = s.GetTemplate(e.Kind, e.TemplateId);
                        if (t == null) continue;
                        s.AddCards(t.CardId, 1);
                        cards.Add(Formats.CardCount(s, t.CardId));
                    }
                    if (cards.Count > 0) result["card"] = cards[0];
                    if (cards.Count > 1) result["cards"] = cards;
                    return true;
                }
            }

            switch (action)
            {
                case "setPath":
                {
                    int x = (int?)a["cell_x"] ?? 0, y = (int?)a["cell_y"] ?? 0, proto = (int?)a["prototype_id"] ?? 7;
                    if (proto == 7 || proto == 0)
                    {
                        if (!park.Paths.Remove((x, y))) return false;
                        return true;
                    }
                    var t = s.GetTemplate("attachments", proto);
                    if (t == null || s.CountOf(t.CardId) <= 0) return false;
                    if (park.Paths.ContainsKey((x, y)) && park.Paths[(x, y)] == proto) return true;
                    park.Paths[(x, y)] = proto;
                    s.AddCards(t.CardId, -1);
                    result["card"] = Formats.CardCount(s, t.CardId);
                    return true;
                }
                case "createEnclosureAttachement":
                {
                    var enc = Find(park, "enclosures", (int?)a["enclosure_id"]);
                    var t = s.GetTemplate("attachments", (int?)a["prototype_id"] ?? 0);
                    if (enc == null || t == null || s.CountOf(t.CardId) <= 0) return false;
                    s.AddCards(t.CardId, -1);
                    enc.Extra["attachement_count"] = (int?)a["attachement_count"] ?? ((int)enc.Extra["attachement_count"] + 1);
                    if (a["game_object_data"] != null) enc.Extra["game_object_data"] = a["game_object_data"];
                    result["card"] = Formats.CardCount(s, t.CardId);
                    result["data"] = Formats.Entity(enc);
                    result["granted_xp"] = Formats.GrantXp(s, 5);
                    return true;
                }
                case "handleManyAnimalCare":
                case "handleManyAnimalFood":
                case "handleManyAnimalFun":
                {
                    var need = action == "handleManyAnimalCare" ? "current_care" : action == "handleManyAnimalFood" ? "current_food" : "current_fun";
                    var done = new JArray();
                    var used = new Dictionary<int, Entity>();
                    foreach (var inst in Instances(a))
                    {
                        var e = Find(park, "animals", (int?)inst["id"]);
                        if (e == null) continue;
                        e.Extra[need] = 100f;
                        done.Add(new JObject { ["id"] = e.Id, [need] = 100f });
                        // the enclosure object used (-1: none) spends one charge per animal
                        var feeder = Find(park, "enclosureObjects", (int?)inst["enclosure_object_id"]);
                        if (feeder == null || (int)feeder.Extra["charges"] <= 0) continue;
                        feeder.Extra["charges"] = (int)feeder.Extra["charges"] - 1;
                        used[feeder.Id] = feeder;
                    }
                    result["objects"] = new JObject { ["animals"] = done };
                    if (used.Count > 0) result["objects"]["enclosureObjects"] = new JArray(used.Values.Select(f => new JObject { ["id"] = f.Id, ["charges"] = f.Extra["charges"] }));
                    result["granted_xp"] = Formats.GrantXp(s, 2 * done.Count);
                    return done.Count > 0;
                }
                case "handleDecorations":
                {
                    var done = new JArray();
                    foreach (var inst in Instances(a))
                    {
                        var e = Find(park, "decorations", (int?)inst["id"]);
                        if (e == null) continue;
                        e.Extra["current_water"] = 100f;
                        done.Add(new JObject { ["id"] = e.Id, ["current_water"] = 100f });
                    }
                    result["objects"] = new JObject { ["decorations"] = done };
                    result["granted_xp"] = Formats.GrantXp(s, done.Count);
                    return done.Count > 0;
                }
                case "fillEnclosureObject":
                {
                    var e = Find(park, "enclosureObjects", (int?)a["enclosure_object_id"]);
                    int cardId = (int?)a["card_id"] ?? 0;
                    if (e == null || s.CountOf(cardId) <= 0) return false;
                    s.AddCards(cardId, -1);
                    e.Extra["charges"] = 10;
                    result["card"] = Formats.CardCount(s, cardId);
                    result["objects"] = new JObject { ["enclosureObjects"] = new JArray(new JObject { ["id"] = e.Id, ["charges"] = 10 }) };
                    return true;
                }
                case "babyGrown":
                {
                    var e = Find(park, "animals", (int?)a["id"]);
                    var t = e == null ? null : s.GetTemplate("animals", e.TemplateId);
                    if (t == null || t.Extra["grow_to_id"] == null) return false;
                    e.TemplateId = (int)t.Extra["grow_to_id"];
                    e.Extra.Remove("adult_date");
                    result["data"] = Formats.Entity(e);
                    result["granted_xp"] = Formats.GrantXp(s, 20);
                    return true;
                }
                case "accelerateBuilding":
                {
                    var e = Find(park, "buildings", (int?)a["id"]);
                    if (e == null) return false;
                    if (e.Extra["_done"] != null) e.Extra["_done"] = ((DateTime)e.Extra["_done"]).AddSeconds(-600);
                    e.Extra["next_acc_delta_time"] = 600;
                    result["data"] = Formats.Entity(e);
                    return true;
                }
                case "uniqueBuildingFinished":
                {
                    var e = Find(park, "buildings", (int?)a["id"]);
                    if (e == null) return false;
                    e.Extra.Remove("_done");
                    result["data"] = Formats.Entity(e);
                    result["granted_xp"] = Formats.GrantXp(s, 25);
                    return true;
                }
                case "collectPark":
                {
                    int money = (int)park.Money;
                    park.Money -= money;
                    s.Balance += money;
                    s.Count("collected_money_park");
                    result["balance"] = Formats.BalanceChange(money, 0);
                    result["granted_xp"] = Formats.GrantXp(s, money > 0 ? 1 : 0);
                    return true;
                }
                case "collectBuilding":
                {
                    var e = Find(park, "buildings", (int?)a["id"]);
                    if (e == null) return false;
                    int money = (int)((float?)e.Extra["money"] ?? 0f);
                    e.Extra["money"] = 0f;
                    s.Balance += money;
                    s.Count("collected_money");
                    result["balance"] = Formats.BalanceChange(money, 0);
                    result["data"] = new JObject { ["money"] = 0f };
                    return true;
                }
                case "emptyDustbin":
                {
                    var e = Find(park, "buildings", (int?)a["id"]);
                    if (e == null) return false;
                    e.Extra["fillage"] = 0f;
                    s.Count("trashcans_emptied");
                    result["data"] = new JObject { ["fillage"] = 0f };
                    result["granted_xp"] = Formats.GrantXp(s, 2);
                    return true;
                }
                case "collectWaste":
                {
                    int units = (int)Math.Ceiling(park.Waste);
                    park.Waste = 0;
                    s.Count("trash_picked");
                    result["granted_xp"] = Formats.GrantXp(s, units * (int)s.Const("xp_per_trash_unit"));
                    return true;
                }
                case "addNpc":
                case "removeNpc":
                case "useNpc":
                    return ApplyNpc(s, action, a, result);
            }
            Console.WriteLine("  unknown batch action " + action);
            return false;
        }

        /// <summary>
        /// NPCs: addNpc {card_id} places the card's NPC at the entrance (answers card and npc); useNpc {id} gives
        /// its reward (xp and coins, answered as rewards.rewards [{type, value}]) and starts its cooldown;
        /// removeNpc {id} takes it back to the library.
        /// </summary>
        private static bool ApplyNpc(GameState s, string action, JObject a, JObject result)
        {
            var park = s.Park;
            if (action == "addNpc")
            {
                int cardId = (int?)a["card_id"] ?? 0;
                var t = s.TemplateOfCard(cardId);
                if (t == null || t.Kind != "npcs" || s.CountOf(cardId) <= 0) return false;
                var npc = new Entity { Id = s.NextId(), Kind = "npcs", TemplateId = t.Id, X = 75, Y = 92, Extra = new JObject() };
                park.Entities.Add(npc);
                s.AddCards(cardId, -1);
                result["card"] = Formats.CardCount(s, cardId);
                result["npc"] = Formats.Entity(npc);
                return true;
            }
            var e = Find(park, "npcs", (int?)a["id"]);
            if (e == null) return false;
            var template = s.GetTemplate("npcs", e.TemplateId);
            if (action == "removeNpc")
            {
                park.Entities.Remove(e);
                s.AddCards(template.CardId, 1);
                result["card"] = Formats.CardCount(s, template.CardId);
                return true;
            }
            result["npc"] = Formats.Entity(e);
            if (Formats.Remaining(e, "_cooldown") > 0) return false;
            int xp = (int)template.Extra["reward_xp"], coins = (int)template.Extra["reward_money"];
            e.Extra["_cooldown"] = DateTime.UtcNow.AddSeconds((int)template.Extra["cooldown"]);
            s.Balance += coins;
            result["npc"] = Formats.Entity(e);
            result["granted_xp"] = Formats.GrantXp(s, xp);
            result["balance"] = Formats.BalanceChange(coins, 0);
            result["rewards"] = new JObject { ["rewards"] = new JArray(new JObject { ["type"] = "xp", ["value"] = xp }, new JObject { ["type"] = "money", ["value"] = coins }) };
            return true;
        }

        private static bool Create(GameState s, string kind, JObject a, JObject result)
        {
            var t = s.GetTemplate(kind, (int?)a["prototype_id"] ?? 0);
            if (t == null || s.CountOf(t.CardId) <= 0) return false;
            var entity = new Entity
            {
                Id = s.NextId(), Kind = kind, TemplateId = t.Id, X = (int?)a["cell_x"] ?? 0, Y = (int?)a["cell_y"] ?? 0,
                Flipped = Flag(a["flipped"], false),
            };
            switch (kind)
            {
                case "animals":
                    entity.Extra = new JObject
                    {
                        ["current_food"] = 100f, ["current_care"] = 100f, ["current_fun"] = 100f, ["adult_date_delta"] = 0,
                        ["born"] = Formats.Date(DateTime.Now), ["gender"] = (string)a["gender"] ?? "male", ["name"] = "",
                    };
                    if ((string)t.Extra["grow_stage"] == "baby") entity.Extra["adult_date"] = Formats.Date(DateTime.Now.AddSeconds((int?)t.Extra["grow_up_time"] ?? 0));
                    break;
                case "buildings":
                    entity.Extra = new JObject
                    {
                        ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 0f,
                        ["_done"] = DateTime.UtcNow.AddSeconds((int?)t.Extra["build_duration"] ?? 0),
                    };
                    break;
                case "decorations":
                    entity.Extra = new JObject { ["current_water"] = 100f, ["current_food"] = 0f };
                    break;
                case "enclosures":
                    entity.Extra = new JObject { ["attachement_count"] = 0 };
                    break;
                case "enclosureObjects":
                    entity.Extra = new JObject { ["charges"] = 5 };
                    break;
            }
            CopyExtras(entity, a);
            s.Park.Entities.Add(entity);
            s.AddCards(t.CardId, -1);
            var card = s.GetCard(t.CardId);
            result["card"] = Formats.CardCount(s, t.CardId);
            result["data"] = Formats.Entity(entity);
            result["granted_xp"] = Formats.GrantXp(s, card != null ? card.PlacementXp : 0);
            return true;
        }

        private static void CopyExtras(Entity e, JObject a)
        {
            if (a["enclosure_id"] != null && (e.Kind == "animals" || e.Kind == "enclosureObjects"))
                e.EnclosureId = a["enclosure_id"].Type == JTokenType.Null ? (int?)null : (int)a["enclosure_id"];
            if (e.Kind == "enclosures")
            {
                if (a["game_object_data"] != null && a["game_object_data"].Type == JTokenType.String) e.Extra["game_object_data"] = a["game_object_data"];
                if (a["attachement_count"] != null) e.Extra["attachement_count"] = a["attachement_count"];
            }
        }

        private static IEnumerable<JObject> Instances(JObject a)
        {
            var list = a["instances"] as JArray;
            return list != null ? list.OfType<JObject>() : new[] { a };
        }

        private static Entity Find(Park park, string kind, int? id)
        {
            return id == null ? null : park.Entities.FirstOrDefault(e => e.Kind == kind && e.Id == id.Value);
        }

        private static bool Flag(JToken t, bool def)
        {
            if (t == null || t.Type == JTokenType.Null) return def;
            if (t.Type == JTokenType.Boolean) return (bool)t;
            return t.ToString() == "1";
        }
    }
}
