// Stand-in for the game's server: the Payment calls (every reply but getBuyOptions is a PaymentResponse).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PaymentHandlers
    {
        // PaymentFailure values
        private const int None = 0, Level = 1, Balance = 2, BalancePremium = 3, Invalid = 4;

        public static void Register(Router r, GameState s)
        {
            r.Add("Payment", "getBuyOptions", p =>
            {
                var option = P.Str(p, 0);
                return new JArray(s.BuyOptions.Where(o => option == null || (string)o["identifier"] == option));
            });
            r.Add("Payment", "exchangeMoney", p =>
            {
                int amount = P.Int(p, 0);
                var option = Option(s, "exchange");
                int fail = amount <= 0 ? Invalid : Pay(s, (int)option["price"] * amount, "premium", 1);
                if (fail == None) s.Balance += (int)(amount * s.Const("premium_to_dollar_factor"));
                return Formats.Payment(s, fail);
            });
            r.Add("Payment", "expandPark", p =>
            {
                var option = Option(s, P.Str(p, 0, ""));
                if (option == null) return Formats.Payment(s, Invalid);
                int fail = Pay(s, (int)option["price"], (string)option["currency"], (int)option["min_level"]);
                if (fail != None) return Formats.Payment(s, fail);
                var park = s.Park;
                switch (P.Str(p, 1, "se"))
                {
                    case "nw": park.X -= 20; park.Width += 20; break;
                    case "ne": park.Y -= 20; park.Height += 20; break;
                    default: park.Width += 20; break;
                }
                park.Expansions++;
                s.Statistics["zoo_extensions"] = park.Expansions;
                return Formats.Payment(s, None, "data", Formats.ParkData(park));
            });
            r.Add("Payment", "rechargeEnclosureObject", p =>
            {
                var e = s.Park.Entities.FirstOrDefault(x => x.Kind == "enclosureObjects" && x.Id == P.Int(p, 0));
                if (e == null) return Formats.Payment(s, Invalid);
                var option = Option(s, "recharge_enclosure_object_fee");
                int fail = Pay(s, (int)option["price"], (string)option["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                e.Extra["charges"] = 10;
                return Formats.Payment(s, None, "data", Formats.Entity(e));
            });

            // cards
            r.Add("Payment", "buyCard", p =>
            {
                int id = P.Int(p, 0), amount = Math.Max(1, P.Int(p, 1, 1));
                var card = s.GetCard(id);
                if (card == null) return Formats.Payment(s, Invalid);
                int fail = Pay(s, card.Price * amount, card.Currency, s.Unlocked.Contains(id) ? 1 : card.Level);
                if (fail != None) return Formats.Payment(s, fail);
                s.AddCards(id, amount);
                return Formats.Payment(s, None, "data", Formats.Card(card, s.CountOf(id)));
            });
            r.Add("Payment", "unlockCard", p =>
            {
                var card = s.GetCard(P.Int(p, 0));
                if (card == null) return Formats.Payment(s, Invalid);
                // the base price grows with the levels still missing, as CardManager.CalcUnlockPriceForCard shows it
                var price = ModuleHandlers.UnlockPrice();
                double steps = Math.Max(Math.Ceiling((card.Level - s.Level) / s.Const("unlock_shop_card_level_cap")) * s.Const("unlock_shop_card_level_cap_linear_increase"), 1);
                int fail = card.Level - s.Level > s.Const("unlock_shop_card_max_level_difference") ? Level
                    : Pay(s, (int)((int)price["price"] + Math.Pow(steps, s.Const("unlock_shop_card_level_cap_exponential_increase"))), (string)price["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                s.Unlocked.Add(card.Id);
                return Formats.Payment(s, None, "data", new JObject { ["card"] = Formats.Card(card, s.CountOf(card.Id)) });
            });

            // boosters
            r.Add("Payment", "buyBooster", p =>
            {
                int quality = P.Int(p, 0, 1);
                JObject price;
                if (!ModuleHandlers.BoosterPrices.TryGetValue(quality, out price)) return Formats.Payment(s, Invalid);
                int fail = Pay(s, (int)price["price"], (string)price["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                s.Boosters[quality]++;
                return Formats.Payment(s, None, "data", new JObject { ["booster"] = ModuleHandlers.BoosterEntry(s, quality) });
            });
            r.Add("Payment", "buyBoosterTry", p =>
            {
                if (s.OpenBooster == null) return Formats.Payment(s, Invalid);
                int fail = Pay(s, ModuleHandlers.BoosterTryPrice());
                if (fail != None) return Formats.Payment(s, fail);
                s.OpenBooster["reveals_left"] = (int)s.OpenBooster["reveals_left"] + 1;
                return Formats.Payment(s, None, "data", new JObject { ["reveal_left"] = true });
            });

            // breeding
            r.Add("Payment", "breed", p =>
            {
                var slot = s.BreedingSlots.FirstOrDefault(x => (int)x["id"] == P.Int(p, 0));
                int encId = P.Int(p, 1);
                var animal = s.Park.Entities.FirstOrDefault(e => e.Kind == "animals" && e.EnclosureId == encId
                    && (int?)s.GetTemplate("animals", e.TemplateId).Extra["breeding_prob"] > 0);
                if (slot == null || (bool)slot["locked"] || slot["breeding_id"].Type != JTokenType.Null || animal == null) return Formats.Payment(s, Invalid);
                var template = s.GetTemplate("animals", animal.TemplateId);
                int fail = Pay(s, (int)template.Extra["breeding_price"], "default", 1);
                if (fail != None) return Formats.Payment(s, fail);
                slot["breeding_id"] = s.NextId();
                slot["enclosure_instance_id"] = encId;
                slot["fodder"] = false;
                slot["finished"] = false;
                slot["breeding_prob"] = (int)template.Extra["breeding_prob"];
                slot["card_id"] = template.CardId;
                slot["_completes"] = DateTime.UtcNow.AddSeconds((int)template.Extra["breeding_duration"]);
                return Formats.Payment(s, None, "data", ModuleHandlers.Slot(slot));
            });
            r.Add("Payment", "buyBreedingFodder", p =>
            {
                var slot = s.BreedingSlots.FirstOrDefault(x => (int?)x["breeding_id"] == P.Int(p, 0));
                if (slot == null || (bool)slot["fodder"]) return Formats.Payment(s, Invalid);
                var template = s.TemplateOfCard((int)slot["card_id"]);
                int fail = Pay(s, (int)template.Extra["breeding_fodder_premium"], "premium", 1);
                if (fail != None) return Formats.Payment(s, fail);
                slot["fodder"] = true;
                return Formats.Payment(s, None, "data", ModuleHandlers.Slot(slot));
            });
            r.Add("Payment", "buyBreedingSlot", p =>
            {
                var slot = s.BreedingSlots.FirstOrDefault(x => (int)x["id"] == P.Int(p, 0));
                if (slot == null || !(bool)slot["locked"]) return Formats.Payment(s, Invalid);
                int fail = Pay(s, (int)slot["price"], (string)slot["currency"], (int)slot["min_level"]);
                if (fail != None) return Formats.Payment(s, fail);
                slot["locked"] = false;
                return Formats.Payment(s, None, "data", ModuleHandlers.Slot(slot));
            });

            // employees
            r.Add("Payment", "buyEmployee", p =>
            {
                var slot = s.EmployeeSlots.FirstOrDefault(x => (int)x["id"] == P.Int(p, 0));
                var employee = s.Employees.FirstOrDefault(x => (int)x["id"] == P.Int(p, 1));
                if (slot == null || employee == null || (bool)slot["locked"]) return Formats.Payment(s, Invalid);
                // a card of this employee hires for free and is used up (BuyEmployeeRequest, IsForFree)
                var card = s.Cards.FirstOrDefault(c => c.Type == "employee" && (int?)c.Info["employee_id"] == (int)employee["id"] && s.CountOf(c.Id) > 0);
                int fail = Pay(s, card != null ? 0 : (int)employee["price"], (string)employee["currency"], (int)employee["level"]);
                if (fail != None) return Formats.Payment(s, fail);
                if (card != null) s.AddCards(card.Id, -1);
                slot["employee_id"] = employee["id"];
                slot["_expires"] = DateTime.UtcNow.AddDays((double)employee["duration"]);
                return Formats.Payment(s, None, "data", ModuleHandlers.EmployeeSlot(slot));
            });
            r.Add("Payment", "buyEmployeeSlot", p =>
            {
                var slot = s.EmployeeSlots.FirstOrDefault(x => (int)x["id"] == P.Int(p, 0));
                if (slot == null || !(bool)slot["locked"]) return Formats.Payment(s, Invalid);
                int fail = Pay(s, (int)slot["price"], (string)slot["currency"], (int)slot["level"]);
                if (fail != None) return Formats.Payment(s, fail);
                slot["locked"] = false;
                return Formats.Payment(s, None, "data", ModuleHandlers.EmployeeSlot(slot));
            });

            // friends
            r.Add("Payment", "completeFriendJobs", p =>
            {
                var f = s.Friends.FirstOrDefault(x => x.UserId == P.Int(p, 0) || x.Id == P.Int(p, 0));
                if (f == null || f.JobsOpen == 0) return Formats.Payment(s, Invalid);
                var option = Option(s, "complete_friend_jobs");
                int fail = Pay(s, (int)option["price"], (string)option["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                int n = f.JobsOpen;
                f.DoJobs(n);
                s.Stars += 1;
                return Formats.Payment(s, None, "data", new JObject { ["XpPerJob"] = 5, ["granted_xp"] = Formats.GrantXp(s, 5 * n) });
            });
            r.Add("Payment", "completeAllFriendJobs", p =>
            {
                int n = s.Friends.Sum(f => f.JobsOpen);
                if (n == 0) return Formats.Payment(s, Invalid);
                var option = Option(s, "complete_all_friend_jobs");
                int fail = Pay(s, (int)option["price"], (string)option["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                foreach (var f in s.Friends.Where(f => f.JobsOpen > 0)) { f.DoJobs(f.JobsOpen); s.Stars += 1; }
                return Formats.Payment(s, None, "data", new JObject { ["Stars"] = (int)s.Stars, ["granted_xp"] = Formats.GrantXp(s, 5 * n) });
            });

            // trade (each costs the insert price of trade.getInsertPrice) and card parts
            r.Add("Payment", "insertTradeOffer", p =>
            {
                int offer = P.Int(p, 0), request = P.Int(p, 1);
                bool random = P.Bool(p, 3);
                // the slot as TradeWindow names it: the chosen slot's identifier
                var slot = s.TradeSlots.FirstOrDefault(x => (string)x["identifier"] == P.Str(p, 2, "") && x["_offer"] == null);
                var friend = s.Friends.FirstOrDefault(f => f.Id == P.Int(p, 4) || f.UserId == P.Int(p, 4));
                if (slot == null || ModuleHandlers.PartCount(s, offer) < 1 || (!random && s.GetCard(request) == null) || (P.Int(p, 4) > 0 && friend == null))
                    return Formats.Payment(s, Invalid, detail: "offer not possible");
                int fail = Pay(s, ModuleHandlers.InsertPrice());
                if (fail != None) return Formats.Payment(s, fail);
                s.CardParts[offer]--;
                slot["_offer"] = new JObject
                {
                    ["id"] = s.NextId(), ["user_id"] = friend != null ? friend.UserId : 0, ["username"] = friend != null ? friend.Name : "", ["is_personal"] = friend != null,
                    ["state"] = "new", ["expires_delta"] = 86400, ["offer_id"] = offer, ["request_id"] = random ? null : (JToken)request,
                };
                return Formats.Payment(s, None, "data", new JObject { ["traded"] = false, ["lost_card"] = Formats.Card(s.GetCard(offer), s.CardParts[offer]) });
            });
            r.Add("Payment", "acceptTradeOffer", p =>
            {
                var offer = s.TradeOffers.FirstOrDefault(o => (int)o["id"] == P.Int(p, 0));
                if (offer == null) return Formats.Payment(s, Invalid, detail: "offer not found");
                var gained = s.GetCard((int)offer["offer_id"]);
                // a random offer takes any part of the offered part's rarity
                var lost = offer["request_id"].Type != JTokenType.Null ? s.GetCard((int)offer["request_id"])
                    : s.Cards.FirstOrDefault(c => c.Type == "part" && c.Rarity == gained.Rarity && c.Id != gained.Id && ModuleHandlers.PartCount(s, c.Id) > 0);
                if (lost == null || ModuleHandlers.PartCount(s, lost.Id) < 1) return Formats.Payment(s, Invalid, detail: "requested part missing");
                int fail = Pay(s, ModuleHandlers.InsertPrice());
                if (fail != None) return Formats.Payment(s, fail);
                s.TradeOffers.Remove(offer);
                s.Count("trades");
                s.CardParts[lost.Id]--;
                s.CardParts[gained.Id] = ModuleHandlers.PartCount(s, gained.Id) + 1;
                return Formats.Payment(s, None, "data", new JObject
                {
                    ["traded"] = true, ["gained_card"] = Formats.Card(gained, s.CardParts[gained.Id]), ["lost_card"] = Formats.Card(lost, s.CardParts[lost.Id]),
                });
            });
            r.Add("Payment", "completeCardParts", p =>
            {
                // buys the parts missing to a full set (redeemed later with trade.redeemParts)
                int id = P.Int(p, 0);
                var part = s.GetCard(id);
                if (part == null || part.Info["parts"] == null) return Formats.Payment(s, Invalid);
                int parts = (int)part.Info["parts"], have = ModuleHandlers.PartCount(s, id);
                if (have >= parts) return Formats.Payment(s, Invalid, detail: "parts complete");
                int fail = Pay(s, (int)Math.Ceiling(part.Price / 2 * (parts - have) / 250f), "premium", 1);
                if (fail != None) return Formats.Payment(s, fail);
                s.CardParts[id] = parts;
                return Formats.Payment(s, None, "data", new JObject { ["card_id"] = id, ["new_count"] = parts });
            });

            // park
            r.Add("Payment", "finishBuilding", p =>
            {
                var e = s.Park.Entities.FirstOrDefault(x => x.Kind == "buildings" && x.Id == P.Int(p, 0));
                if (e == null) return Formats.Payment(s, Invalid);
                var option = Option(s, "finish_building_fee");
                // the fee as the client shows it: the base price + finish_building_hour_cap_increase per started hour cap left
                double hours = Math.Ceiling(Formats.Remaining(e) / 3600.0);
                int fee = (int)option["price"] + (int)(Math.Ceiling(hours / s.Const("finish_building_hour_cap")) * s.Const("finish_building_hour_cap_increase"));
                int fail = Pay(s, fee, (string)option["currency"], 1);
                if (fail != None) return Formats.Payment(s, fail);
                e.Extra.Remove("_done");
                return Formats.Payment(s, None, "data", Formats.Entity(e));
            });
        }

        private static JObject Option(GameState s, string identifier)
        {
            return s.BuyOptions.FirstOrDefault(o => (string)o["identifier"] == identifier);
        }

        // a price as Formats.Price writes it
        private static int Pay(GameState s, JObject price)
        {
            return Pay(s, (int)price["price"], (string)price["currency"], (int)price["min_level"]);
        }

        /// <summary>
        /// Takes the price from the balance; answers the PaymentFailure (None when paid).
        /// </summary>
        private static int Pay(GameState s, int price, string currency, int minLevel)
        {
            if (s.Level < minLevel) return Level;
            if (currency == "premium")
            {
                if (s.Premium < price) return BalancePremium;
                s.Premium -= price;
            }
            else
            {
                if (s.Balance < price) return Balance;
                s.Balance -= price;
            }
            return None;
        }
    }
}
