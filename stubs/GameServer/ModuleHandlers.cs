// Stand-in for the game's server: the Shop, Booster, Breeding, employees and trade (incl. card parts) calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ModuleHandlers
    {
        public static void Register(Router r, GameState s)
        {
            // Shop
            r.Add("Shop", "getAllCards", p => new JObject
            {
                ["checksum_matches"] = false, ["checksum"] = "cards-" + s.Cards.Count, ["cards"] = new JArray(s.Cards.Select(c => Formats.Card(c))),
            });
            r.Add("Shop", "getLibraryCards", p => new JObject
            {
                ["library"] = new JArray(s.Library.Where(kv => s.GetCard(kv.Key) != null).Select(kv => new JObject
                {
                    ["id"] = kv.Key, ["count"] = kv.Value, ["last_action"] = 0, ["xp_count"] = 0, ["built"] = false, ["man_unlocked"] = s.Unlocked.Contains(kv.Key),
                })),
                ["unlocked_cards"] = new JArray(s.Unlocked),
            });
            r.Add("Shop", "sellCard", p =>
            {
                int id = P.Int(p, 0), amount = Math.Max(1, P.Int(p, 1, 1));
                var card = s.GetCard(id);
                bool ok = card != null && s.CountOf(id) >= amount;
                if (ok)
                {
                    s.AddCards(id, -amount);
                    // as the client's sell popup shows it: amount * sell price * sell_price_factor / stack size
                    s.Balance += (int)(amount * (Formats.SellPrice(card) * s.Const("sell_price_factor") / Formats.StackSize));
                }
                return new JObject { ["card"] = Formats.CardCount(s, id), ["success"] = ok };
            });
            r.Add("Shop", "releaseCard", p =>
            {
                int id = P.Int(p, 0), amount = Math.Max(1, P.Int(p, 1, 1));
                var card = s.GetCard(id);
                bool ok = card != null && s.CountOf(id) >= amount;
                var o = new JObject { ["success"] = ok };
                if (ok)
                {
                    s.AddCards(id, -amount);
                    s.Count("releases", amount);
                    s.CountAnimal("released", id, amount);
                    o["granted_xp"] = Formats.GrantXp(s, amount * ((int)Math.Floor(Formats.SellPrice(card) * 0.02) / Formats.StackSize));
                }
                o["card"] = Formats.CardCount(s, id);
                return o;
            });
            r.Add("Shop", "getUnlockCardPrice", p => UnlockPrice());

            // Booster
            r.Add("Booster", "getBoosterCount", p => new JObject { ["booster_count"] = s.Boosters.Values.Sum() });
            r.Add("Booster", "openBooster", p =>
            {
                int quality = P.Int(p, 0, 1), n;
                if (s.OpenBooster != null || !s.Boosters.TryGetValue(quality, out n) || n <= 0) return new JObject { ["success"] = false };
                s.Boosters[quality] = n - 1;
                var pool = s.Cards.Where(c => c.Type == "animal" || c.Type == "decoration" || c.Type == "enclosure_object").ToList();
                // as many cards as BoosterWindow shows (CARD_AMOUNT), in the window's slot order (by card id)
                var cards = new JArray();
                foreach (var id in Enumerable.Range(0, 8).Select(i => pool[s.Rng.Next(pool.Count)].Id).OrderBy(id => id)) cards.Add(new JObject { ["card_id"] = id, ["revealed"] = false });
                s.OpenBooster = new JObject { ["id"] = s.NextId(), ["quality"] = quality, ["reveals_left"] = 2 + quality, ["slots"] = cards };
                return new JObject { ["success"] = true };
            });
            r.Add("Booster", "getOpenBooster", p => OpenBooster(s));
            r.Add("Booster", "revealCard", p => Reveal(s, P.Int(p, 1)));
            r.Add("Booster", "revealRandomBoosterCards", p =>
            {
                var list = new JArray();
                if (s.OpenBooster == null) return list;
                var slots = (JArray)s.OpenBooster["slots"];
                for (int i = 0; i < slots.Count && (int)s.OpenBooster["reveals_left"] > 0; i++)
                {
                    if (!(bool)slots[i]["revealed"]) list.Add(Reveal(s, i));
                }
                return list;
            });
            r.Add("Booster", "endBoosterGame", p =>
            {
                var list = new JArray();
                if (s.OpenBooster == null) return list;
                foreach (var slot in (JArray)s.OpenBooster["slots"])
                {
                    if ((bool)slot["revealed"]) list.Add(Formats.CardCount(s, (int)slot["card_id"]));
                }
                s.OpenBooster = null;
                return list;
            });

            // Breeding
            r.Add("Breeding", "getBreedingSlots", p => new JArray(s.BreedingSlots.Select(Slot)));
            r.Add("Breeding", "assumeBreedingFinished", p =>
            {
                int breedingId = P.Int(p, 0);
                var slot = s.BreedingSlots.FirstOrDefault(x => (int?)x["breeding_id"] == breedingId);
                if (slot == null) return new JObject { ["error"] = "unknown_breeding", ["success"] = false, ["slot_id"] = 0, ["breeding_id"] = breedingId };
                if (Formats.SecondsLeft(slot["_completes"]) > 0)
                    return new JObject { ["error"] = "not_finished", ["success"] = false, ["slot_id"] = slot["id"], ["breeding_id"] = breedingId, ["slot"] = Slot(slot) };
                // success chance from breeding_prob (+50 with fodder)
                float prob = (float)slot["breeding_prob"] + ((bool)slot["fodder"] ? 50f : 0f);
                bool born = s.Rng.Next(100) < prob;
                // no "error" key when it is settled: the client reads any error value, even "", as "not finished yet"
                var o = new JObject { ["success"] = born, ["slot_id"] = slot["id"], ["breeding_id"] = breedingId };
                if (born)
                {
                    var baby = s.Cards.First(c => c.Type == "baby");
                    s.AddCards(baby.Id, 1);
                    s.CountAnimal("breed", baby.Id, 1);
                    o["granted_card"] = Formats.CardCount(s, baby.Id);
                    o["granted_xp"] = Formats.GrantXp(s, 30);
                }
                // the backend notification 150 (BreedingManager's popup: outcome, card, xp)
                Notices.Add(s, 150, new JObject { ["success"] = born, ["breeding_card"] = born ? (int)o["granted_card"]["id"] : (int)slot["card_id"], ["granted_xp"] = born ? 30 : 0 });
                foreach (var key in new[] { "breeding_id", "enclosure_instance_id", "fodder", "finished", "breeding_prob", "completion_delta_time", "card_id", "_completes" }) slot.Remove(key);
                slot["breeding_id"] = null;
                o["slot"] = Slot(slot);
                return o;
            });

            // employees
            r.Add("employees", "getEmployees", p => new JArray(s.Employees));
            r.Add("employees", "getEmployeeSlots", p => new JArray(s.EmployeeSlots.Select(EmployeeSlot)));

            // trade: the player's slots (with the offers inserted there) and the offers made to the player
            r.Add("trade", "getTradeSlots", p => new JArray(s.TradeSlots.Select(TradeSlot)));
            r.Add("trade", "getOffers", p => new JArray(s.TradeOffers));
            r.Add("trade", "getInsertPrice", p => new JObject { ["price"] = InsertPrice(), ["identifier"] = "trade_insert" });
            r.Add("trade", "cancelOffer", p =>
            {
                var slot = s.TradeSlots.FirstOrDefault(x => x["_offer"] != null && (int)x["_offer"]["id"] == P.Int(p, 0));
                if (slot == null) return new JObject { ["success"] = false, ["offer_id"] = P.Int(p, 0) };
                int part = (int)slot["_offer"]["offer_id"];
                slot.Remove("_offer");
                s.CardParts[part] = PartCount(s, part) + 1;
                // the restored part as a VOCard
                var o = Formats.Card(s.GetCard(part), s.CardParts[part]);
                o["success"] = true;
                return o;
            });
            r.Add("trade", "declineOffer", p => new JObject { ["success"] = s.TradeOffers.RemoveAll(o => (int)o["id"] == P.Int(p, 0)) > 0, ["offer_id"] = P.Int(p, 0) });
            r.Add("trade", "getCardParts", p => new JArray(s.CardParts.Select(kv => new JObject
            {
                ["id"] = kv.Key, ["count"] = kv.Value, ["last_action"] = 0, ["xp_count"] = 0, ["built"] = false, ["man_unlocked"] = false,
            })));
            r.Add("trade", "redeemParts", p =>
            {
                int id = P.Int(p, 0), n;
                var part = s.GetCard(id);
                int needed = part == null ? 0 : (int)part.Info["parts"];
                if (!s.CardParts.TryGetValue(id, out n) || part == null || n < needed)
                    return new JObject { ["success"] = false, ["part_card_id"] = id, ["new_part_count"] = n };
                s.CardParts[id] = n - needed;
                int redeem = (int)part.Info["redeem_card_id"];
                s.AddCards(redeem, 1);
                return new JObject { ["success"] = true, ["new_card"] = Formats.CardCount(s, redeem), ["part_card_id"] = id, ["new_part_count"] = n - needed };
            });
        }

        public static int PartCount(GameState s, int part) { int n; return s.CardParts.TryGetValue(part, out n) ? n : 0; }

        // a slot as BaseTradeManager reads it: an inserted offer's fields flat in the slot (the whole slot is read as the
        // VOTradeOffer, so no "offer" object), with trade_offer_id, offer_card and request_card (none: random)
        private static JObject TradeSlot(JObject slot)
        {
            var o = new JObject();
            Formats.CopyPublic(slot, o);
            var offer = slot["_offer"] as JObject;
            if (offer != null)
            {
                foreach (var x in offer.Properties().Where(x => x.Name != "id" && x.Name != "offer_id" && x.Name != "request_id")) o[x.Name] = x.Value;
                o["trade_offer_id"] = offer["id"];
                o["offer_card"] = new JObject { ["card_id"] = offer["offer_id"] };
                if (offer["request_id"].Type != JTokenType.Null) o["request_card"] = new JObject { ["card_id"] = offer["request_id"] };
            }
            return o;
        }

        public static JObject UnlockPrice() { return Formats.Price(130, 5, "premium", 1, "unlock_card"); }

        // what a trade offer costs, inserted or accepted
        public static JObject InsertPrice() { return Formats.Price(120, 50, "default", 1, "trade_insert"); }

        // one more reveal of the open booster
        public static JObject BoosterTryPrice() { return Formats.Price(144, 1, "premium", 1, "booster_try"); }

        public static readonly Dictionary<int, JObject> BoosterPrices = new Dictionary<int, JObject>
        {
            [1] = Formats.Price(141, 500, "default", 1, "booster_bronze"),
            [2] = Formats.Price(142, 5, "premium", 1, "booster_silver"),
            [3] = Formats.Price(143, 15, "premium", 1, "booster_gold"),
        };

        public static JObject BoosterEntry(GameState s, int quality)
        {
            return new JObject { ["quality_id"] = quality, ["quality"] = quality, ["count"] = s.Boosters[quality] };
        }

        // VOBoosterCard: a VOCard plus revealed, booster_id, parts; redeem_card_id must be present
        // (the client's VOBoosterCardConverter reads it unconditionally).
        private static JObject BoosterCard(GameState s, JObject slot, int boosterId)
        {
            var card = Formats.Card(s.GetCard((int)slot["card_id"]), s.CountOf((int)slot["card_id"]));
            card["revealed"] = slot["revealed"];
            card["booster_id"] = boosterId;
            card["parts"] = 1;
            card["redeem_card_id"] = null;
            return card;
        }

        private static JObject OpenBooster(GameState s)
        {
            var prices = new JArray(BoosterPrices.Select(kv =>
            {
                var o = (JObject)kv.Value.DeepClone();
                o["id"] = kv.Value["price_id"];
                o["minLevel"] = kv.Value["min_level"];
                o["quality"] = kv.Key;
                return o;
            }));
            var answer = new JObject
            {
                ["available"] = s.OpenBooster != null, ["reveals_left"] = 0, ["cards_left"] = 0,
                ["price"] = BoosterTryPrice(),
                ["cards"] = new JArray(), ["names"] = new JArray(),
                // the packs the player has: BoosterWindow opens a listed quality, and buys one that is not listed
                ["boosters"] = new JArray(s.Boosters.Keys.OrderBy(k => k).Where(q => s.Boosters[q] > 0).Select(q => BoosterEntry(s, q))),
                ["booster_prices"] = prices, ["boosterId"] = 0,
            };
            if (s.OpenBooster != null)
            {
                int id = (int)s.OpenBooster["id"];
                var slots = (JArray)s.OpenBooster["slots"];
                answer["reveals_left"] = s.OpenBooster["reveals_left"];
                answer["cards_left"] = slots.Count(x => !(bool)x["revealed"]);
                // every card of the pack, hidden ones too: the window fills its slots from them, BoosterManager takes the pack's id from the first
                answer["cards"] = new JArray(slots.Select(x => BoosterCard(s, (JObject)x, id)));
                answer["names"] = new JArray(slots.Select(x => new JObject { ["id"] = x["card_id"], ["revealed"] = x["revealed"] }));
                answer["boosterId"] = id;
            }
            return answer;
        }

        private static JObject Reveal(GameState s, int slotNr)
        {
            var b = s.OpenBooster;
            if (b == null) return new JObject { ["error"] = "no_booster", ["reveals_left"] = 0, ["cards_left"] = 0, ["nr"] = slotNr };
            var slots = (JArray)b["slots"];
            int left = (int)b["reveals_left"];
            var o = new JObject { ["price"] = BoosterTryPrice(), ["nr"] = slotNr };
            if (slotNr < 0 || slotNr >= slots.Count || left <= 0 || (bool)slots[slotNr]["revealed"])
            {
                o["error"] = left <= 0 ? "no_reveals_left" : "invalid_slot";
            }
            else
            {
                slots[slotNr]["revealed"] = true;
                b["reveals_left"] = left - 1;
                s.AddCards((int)slots[slotNr]["card_id"], 1);
                o["error"] = "";
                o["card"] = BoosterCard(s, (JObject)slots[slotNr], (int)b["id"]);
            }
            o["reveals_left"] = b["reveals_left"];
            o["cards_left"] = slots.Count(x => !(bool)x["revealed"]);
            return o;
        }

        /// <summary>
        /// A breeding slot as BreedingManager.CreateSlotFromToken reads it: flat, with price fields
        /// and breeding_id always present (null when empty).
        /// </summary>
        public static JObject Slot(JObject slot)
        {
            var o = new JObject();
            Formats.CopyPublic(slot, o);
            if (slot["_completes"] != null) o["completion_delta_time"] = Formats.SecondsLeft(slot["_completes"]);
            return o;
        }

        public static JObject EmployeeSlot(JObject slot)
        {
            var o = new JObject();
            Formats.CopyPublic(slot, o);
            if (slot["_expires"] != null)
            {
                int left = Formats.SecondsLeft(slot["_expires"]);
                if (left <= 0) { slot["employee_id"] = null; slot.Remove("_expires"); o["employee_id"] = null; }
                else o["employee_delta_expires"] = left;
            }
            return o;
        }
    }
}
