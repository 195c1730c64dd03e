// Stand-in for the game's server: the starting data of the in-memory state.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Seed
    {
        public static void Fill(GameState s)
        {
            s.Settings = new JObject
            {
                ["sound_enabled"] = true, ["graphic_settings_animations_off"] = false, ["graphic_settings_vivarium_off"] = false,
                ["graphic_settings_visitor_cap"] = 3, ["invite_enabled"] = true, ["is_verified"] = true, ["v_bonus_done"] = true,
                ["nickpage"] = false, ["system_notification_filter"] = 0, ["popup_notification_filter"] = 0, ["type"] = 0,
                ["display_premium_popup"] = false, ["timezone"] = "UTC", ["language_code"] = "en", ["friend_feature_enabled"] = true,
            };

            // card catalogue
            Card(s, 101, "lion", "animal", 500, 1, "uncommon", new JObject { ["breeding_prob"] = 30, ["required_space"] = "4", ["favored_by"] = "kids", ["breeding_price"] = 200, ["breeding_fodder_premium"] = 2 });
            Card(s, 102, "zebra", "animal", 300, 1, "common", new JObject { ["breeding_prob"] = 40, ["required_space"] = "3", ["favored_by"] = "adults", ["breeding_price"] = 150, ["breeding_fodder_premium"] = 1 });
            Card(s, 103, "lion_baby", "baby", 0, 1, "uncommon", null);
            Card(s, 201, "enc_savanna_small", "enclosure", 800, 1, "common", null).FreeSpace = "8";
            Card(s, 202, "enc_savanna_attachment", "enclosure_attachment", 200, 2, "common", null);
            Card(s, 301, "feeding_trough", "enclosure_object", 100, 1, "common", null).Dimension = "1x1";
            Card(s, 302, "drinking_trough", "enclosure_object", 100, 1, "common", null).Dimension = "1x1";
            // fodder: dropped on an enclosure it refills an empty enclosure object (fillEnclosureObject)
            Card(s, 303, "big_fodder", "fodder", 50, 1, "common", null).PlacementXp = 0;
            Card(s, 401, "flower_bed", "decoration", 50, 1, "common", null);
            Card(s, 402, "park_bench", "decoration", 80, 2, "common", null);
            Card(s, 501, "snack_bar", "building", 1000, 1, "common", null);
            Card(s, 502, "toilet", "building", 600, 1, "common", null);
            Card(s, 503, "administration", "building", 3000, 5, "rare", null).Unique = true;
            Card(s, 504, "breeding_station", "building", 2500, 4, "rare", null).Unique = true;
            Card(s, 505, "exchange_office", "building", 2000, 3, "rare", null).Unique = true;
            Card(s, 601, "ground_path_sand", "decoration", 10, 1, "common", null).PlacementXp = 0;
            Card(s, 602, "ground_path_brick", "decoration", 20, 4, "common", null).PlacementXp = 0;
            // the path card whose name ends in "none" clears paths (PathPlacementInputMode)
            Card(s, 603, "ground_path_none", "decoration", 0, 1, "common", null).PlacementXp = 0;
            Card(s, 701, "employee_keeper", "employee", 5, 1, "common", new JObject { ["employee_id"] = 1 }).Currency = "premium";
            Card(s, 801, "tiger", "animal", 20, 8, "rare", null).Currency = "premium";
            // a card part: "parts" of it redeem one card redeem_card_id; holding min_parts the rest can be bought (Complete)
            Card(s, 802, "tiger_part", "part", 5, 1, "rare", new JObject { ["parts"] = 3, ["min_parts"] = 1, ["redeem_card_id"] = 801, ["completable"] = 1 });

            // an NPC (a clown walking the paths; tapped, it rewards xp and coins, then rests for its cooldown)
            Card(s, 901, "clown", "npc", 300, 1, "rare", null);

            foreach (var c in new[] { 101, 201, 301, 401, 601 }) s.Library[c] = 2;
            s.Library[603] = 1;
            s.Library[202] = 1;
            s.Library[303] = 1;
            s.Library[102] = 1;
            s.Library[501] = 1;
            s.Library[901] = 1;
            s.CardParts[802] = 1;
            // a second part of the same rarity, which friends and the market offer for trade
            Card(s, 803, "zebra_part", "part", 4, 1, "rare", new JObject { ["parts"] = 2, ["min_parts"] = 1, ["redeem_card_id"] = 102, ["completable"] = 1 });
            s.CardParts[803] = 0;

            // prototypes (templates)
            Tmpl(s, "animals", 1, 101, "lion", new JObject { ["animal_id"] = 1, ["need_food"] = "1.5", ["need_fun"] = "1", ["need_care"] = "1", ["need_xp"] = "2", ["species"] = "cat", ["allowed_enclosure_types"] = 1, ["allowed_guild_enclosure_types"] = 0, ["required_space"] = 4, ["max_roommates"] = 3, ["breeding_prob"] = 30, ["breeding_duration"] = 3600, ["breeding_price"] = 200, ["breeding_fodder_premium"] = 2, ["popularity"] = 5, ["favored_by"] = "kids", ["grow_up_time"] = 0, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "animals", 2, 102, "zebra", new JObject { ["animal_id"] = 2, ["need_food"] = "1", ["need_fun"] = "1", ["need_care"] = "1", ["need_xp"] = "1", ["species"] = "horse", ["allowed_enclosure_types"] = 1, ["allowed_guild_enclosure_types"] = 0, ["required_space"] = 3, ["max_roommates"] = 4, ["breeding_prob"] = 40, ["breeding_duration"] = 1800, ["breeding_price"] = 150, ["breeding_fodder_premium"] = 1, ["popularity"] = 3, ["favored_by"] = "adults", ["grow_up_time"] = 0, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "animals", 3, 103, "lion_baby", new JObject { ["animal_id"] = 3, ["need_food"] = "1", ["need_fun"] = "2", ["need_care"] = "1", ["need_xp"] = "1", ["species"] = "cat", ["allowed_enclosure_types"] = 1, ["allowed_guild_enclosure_types"] = 0, ["required_space"] = 2, ["max_roommates"] = 3, ["breeding_prob"] = 0, ["breeding_duration"] = 0, ["breeding_price"] = 0, ["breeding_fodder_premium"] = 0, ["popularity"] = 8, ["favored_by"] = "kids", ["parent_id"] = 1, ["grow_to_id"] = 1, ["grow_stage"] = "baby", ["grow_up_time"] = 3600, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "animals", 4, 801, "tiger", new JObject { ["animal_id"] = 4, ["need_food"] = "2", ["need_fun"] = "1.5", ["need_care"] = "1", ["need_xp"] = "3", ["species"] = "cat", ["allowed_enclosure_types"] = 1, ["allowed_guild_enclosure_types"] = 0, ["required_space"] = 4, ["max_roommates"] = 2, ["breeding_prob"] = 0, ["breeding_duration"] = 0, ["breeding_price"] = 0, ["breeding_fodder_premium"] = 0, ["popularity"] = 9, ["favored_by"] = "adults", ["grow_up_time"] = 0, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "enclosures", 1, 201, "enc_savanna_small", new JObject { ["enclosure_types"] = 1, ["free_space"] = 8 });
            Tmpl(s, "enclosureObjects", 1, 301, "feeding_trough", new JObject { ["bonus_food"] = 10, ["bonus_fun"] = 0, ["bonus_care"] = 0, ["bonus_breed"] = 0, ["allowed_enclosure_types"] = 1, ["enclosure_object_type"] = "feeding", ["dimension"] = "1x1", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "enclosureObjects", 2, 302, "drinking_trough", new JObject { ["bonus_food"] = 0, ["bonus_fun"] = 0, ["bonus_care"] = 10, ["bonus_breed"] = 0, ["allowed_enclosure_types"] = 1, ["enclosure_object_type"] = "drinking", ["dimension"] = "1x1", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "decorations", 1, 401, "flower_bed", new JObject { ["popularity"] = 2, ["favored_by"] = "seniors", ["decoration_type"] = "plant", ["need_xp"] = 1, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "decorations", 2, 402, "park_bench", new JObject { ["popularity"] = 1, ["favored_by"] = "adults", ["decoration_type"] = "object", ["need_xp"] = 0, ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "buildings", 1, 501, "snack_bar", new JObject { ["build_duration"] = 60, ["income"] = "2.5", ["max_income"] = 200, ["building_type"] = "food", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "buildings", 2, 502, "toilet", new JObject { ["build_duration"] = 30, ["income"] = "0", ["max_income"] = 0, ["building_type"] = "toilet", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "buildings", 3, 503, "special_admin", new JObject { ["build_duration"] = 300, ["income"] = "0", ["max_income"] = 0, ["building_type"] = "administration", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "buildings", 4, 504, "special_breeding", new JObject { ["build_duration"] = 300, ["income"] = "0", ["max_income"] = 0, ["building_type"] = "breeding", ["allowed_enclosure_building_types"] = 0 });
            // the exchange (TradeWindow's special_exchange); built, it gives the park the "transport" feature that allows trading
            Tmpl(s, "buildings", 5, 505, "special_exchange", new JObject { ["build_duration"] = 300, ["income"] = "0", ["max_income"] = 0, ["building_type"] = "transport", ["allowed_enclosure_building_types"] = 0 });
            Tmpl(s, "npcs", 1, 901, "clown", new JObject { ["reward_xp"] = 10, ["reward_money"] = 50, ["cooldown"] = 3600 });
            Tmpl(s, "attachments", 1, 601, "ground_path_sand", new JObject { ["type_flags"] = 1, ["width"] = 2, ["height"] = 2, ["attachment_type"] = "path" });
            Tmpl(s, "attachments", 2, 602, "ground_path_brick", new JObject { ["type_flags"] = 1, ["width"] = 2, ["height"] = 2, ["attachment_type"] = "path" });
            Tmpl(s, "attachments", 3, 202, "enc_savanna_attachment", new JObject { ["type_flags"] = 1, ["width"] = 2, ["height"] = 2, ["attachment_type"] = "enclosure" });

            // own park: an enclosure with a lion and a feeder, a path from the entrance, a flower bed, a snack bar
            s.Park = new Park { Id = 1, UserId = s.UserId, Name = "Sunny Zoo", Money = 40 };
            FillPark(s, s.Park, 58, 58);

            // game constants (the client reads element [0])
            s.Constants = new Dictionary<string, object>
            {
                ["animal_need_threshold"] = 30, ["enclosure_object_misc_big_fodder"] = 10, ["finish_building_hour_cap"] = 24,
                ["finish_building_hour_cap_increase"] = 1, ["max_buddy_multi_message_amount"] = 10, ["max_friend_amount"] = 50,
                ["park_money_cap"] = 2000, ["park_money_pin_cap"] = 100, ["premium_to_dollar_factor"] = 100, ["sell_price_factor"] = 0.5,
                ["unlock_shop_card_level_cap"] = 5, ["unlock_shop_card_level_cap_exponential_increase"] = 2,
                ["unlock_shop_card_level_cap_linear_increase"] = 2, ["xp_animal_need_faktor"] = 1, ["xp_per_trash_unit"] = 1,
                ["unlock_shop_card_max_level_difference"] = 5, ["employee_radius_gardener"] = 10, ["employee_radius_keeper"] = 10,
                ["employee_radius_cashier"] = 10, ["employee_radius_dustman"] = 10,
            };

            s.Loca = new Dictionary<string, string>
            {
                ["general_error"] = "Error", ["alert_button_ok"] = "OK", ["username_placeholder"] = "Guest",
                ["popup_invalid_game_version_content"] = "Please update the game.", ["popup_invalid_game_version_btn_label"] = "Update",
                ["error_main_global_error_text"] = "Something went wrong", ["settings_game_version"] = "Version $version",
                ["currency_default"] = "Coins", ["currency_premium"] = "Diamonds",
                ["url_terms"] = "http://127.0.0.1/terms", ["url_imprint"] = "http://127.0.0.1/imprint", ["url_privacy"] = "http://127.0.0.1/privacy",
            };
            foreach (var c in s.Cards) { s.Loca[c.Name + "_name"] = Title(c.Name); s.Loca[c.Name + "_description"] = Title(c.Name) + " for your zoo."; }
            // Texts of the tutorial, tips, rating popup and system log (manifest "tutorials" / "tipps").
            foreach (var loca in new[] { "tutorial_welcome_headline", "tutorial_shop_headline", "tip_shop_title", "tip_shop_content", "tip_visitors_title", "tip_visitors_content", "label_ratingtitle", "system_notification_level_up_content" }) s.Loca[loca] = Title(loca);

            s.BuyOptions.Add(Option(1, "exchange", 1, "premium"));
            s.BuyOptions.Add(Option(2, "finish_building_fee", 1, "premium"));
            s.BuyOptions.Add(Option(3, "recharge_enclosure_object_fee", 1, "premium"));
            s.BuyOptions.Add(Option(4, "complete_friend_jobs", 2, "premium"));
            s.BuyOptions.Add(Option(5, "complete_all_friend_jobs", 5, "premium"));
            s.BuyOptions.Add(Option(6, "expand_park_fee0", 2000, "default"));
            s.BuyOptions.Add(Option(7, "expand_park_fee1", 5000, "default"));
            s.BuyOptions.Add(Option(8, "reset_breeding_task", 3, "premium"));
            s.BuyOptions.Add(Option(9, "create_guild", 10, "premium"));
            s.BuyOptions.Add(Option(10, "trade_slot", 100, "default"));

            // tasks, story tasks, achievements
            s.MiniTasks.Add(new JObject { ["id"] = 1, ["task"] = "build:animal:101:1", ["category"] = "build", ["xp"] = 20, ["importance"] = 1, ["condition"] = "", ["name"] = "build_lion", ["image"] = "animal" });
            s.MiniTasks.Add(new JObject { ["id"] = 2, ["task"] = "removetrash:5", ["category"] = "care", ["xp"] = 10, ["importance"] = 2, ["condition"] = "", ["name"] = "remove_trash", ["image"] = "care" });
            s.UserTasks.Add(new JObject { ["id"] = 11, ["count"] = 0, ["progress"] = 0, ["task_id"] = 1 });
            s.StoryTasks.Add(new JObject { ["id"] = 1, ["name"] = "story_first_steps", ["xp"] = 50, ["level"] = 1, ["reward"] = "money:500", ["character"] = "advisor" });
            s.StorySubTasks.Add(new JObject { ["id"] = 1, ["story_task_id"] = 1, ["task"] = "build:decoration:401:1", ["name"] = "story_build_flowers", ["progress_dependent"] = false });
            s.UserSubTasks.Add(new JObject { ["id"] = 21, ["user_id"] = s.UserId, ["story_sub_task_id"] = 1, ["count"] = 0, ["read"] = false, ["was_fullfilled"] = false, ["sub_task_done"] = false, ["progress"] = 0, ["target"] = 1 });
            s.Achievements.Add(new JObject { ["id"] = 1, ["name"] = "achievement_zoo_founder", ["quality"] = 0, ["task"] = "visitorstotal:100", ["task_name"] = "visitorstotal" });
            s.UserAchievements.Add(new JObject { ["id"] = 31, ["finished"] = null, ["achievement_id"] = 1 });
            foreach (var loca in new[] { "task_build_lion", "task_remove_trash", "story_first_steps", "story_build_flowers", "achievement_zoo_founder" }) s.Loca[loca] = Title(loca);

            // breeding slots, employees
            s.BreedingSlots.Add(new JObject { ["id"] = 1, ["locked"] = false, ["price_id"] = 20, ["price"] = 0, ["min_level"] = 1, ["currency"] = "default", ["breeding_id"] = null });
            s.BreedingSlots.Add(new JObject { ["id"] = 2, ["locked"] = true, ["price_id"] = 21, ["price"] = 10, ["min_level"] = 3, ["currency"] = "premium", ["breeding_id"] = null });
            s.Employees.Add(new JObject { ["id"] = 1, ["name"] = "employee_keeper", ["type"] = "care", ["quality"] = 0, ["duration"] = 1, ["price_id"] = 30, ["currency"] = "default", ["price"] = 300, ["level"] = 1, ["normalized"] = 0 });
            s.Employees.Add(new JObject { ["id"] = 2, ["name"] = "employee_gardener", ["type"] = "plant", ["quality"] = 0, ["duration"] = 1, ["price_id"] = 31, ["currency"] = "default", ["price"] = 250, ["level"] = 1, ["normalized"] = 0 });
            s.EmployeeSlots.Add(new JObject { ["id"] = 1, ["locked"] = false, ["employee_id"] = null, ["price_id"] = 40, ["currency"] = "default", ["price"] = 0, ["level"] = 1, ["normalized"] = 0 });
            s.EmployeeSlots.Add(new JObject { ["id"] = 2, ["locked"] = true, ["employee_id"] = null, ["price_id"] = 41, ["currency"] = "premium", ["price"] = 5, ["level"] = 2, ["normalized"] = 0 });

            // friends with their own small parks
            string[] names = { "Anna", "Ben", "Carla" };
            for (int i = 0; i < names.Length; i++)
            {
                var f = new Friend { Id = 50 + i, UserId = 2001 + i, Name = names[i], Level = 2 + i * 2, AvatarId = 101 + i };
                f.Park = new Park { Id = 2 + i, UserId = f.UserId, Name = names[i] + "'s Zoo" };
                FillPark(s, f.Park, 56 + i * 4, 60);
                // the jobs the player did there yesterday
                f.JobsLog.Add(new JObject { ["jobs_done"] = 3 - i, ["date"] = Formats.Date(DateTime.Today.AddDays(-1)), ["jobs_done_player"] = true });
                s.Friends.Add(f);
            }
            // other players: not friends yet (invites, suggestions, ignore)
            string[] others = { "Dora", "Emil" };
            for (int i = 0; i < others.Length; i++)
            {
                var u = new Friend { Id = 0, UserId = 3001 + i, Name = others[i], Level = 4 + i, AvatarId = 102 + i, JobsOpen = 0 };
                u.Park = new Park { Id = 10 + i, UserId = u.UserId, Name = others[i] + "'s Zoo" };
                FillPark(s, u.Park, 56, 60);
                s.Users.Add(u);
            }
            // the trade market: a personal offer of a friend and a random one of another player
            s.TradeSlots.Add(new JObject { ["buy_option_id"] = 10, ["identifier"] = "trade_slot", ["type"] = "public", ["price_id"] = 110, ["price"] = 0, ["currency"] = "default", ["min_level"] = 1 });
            s.TradeOffers.Add(new JObject { ["id"] = 71, ["user_id"] = 2001, ["username"] = "Anna", ["is_personal"] = true, ["state"] = "new", ["expires_delta"] = 86400, ["offer_id"] = 803, ["request_id"] = 802 });
            s.TradeOffers.Add(new JObject { ["id"] = 72, ["user_id"] = 3002, ["username"] = "Emil", ["is_personal"] = false, ["state"] = "new", ["expires_delta"] = 86400, ["offer_id"] = 803, ["request_id"] = null });
            s.Messages.Add(new Message { Id = 2, Sender = "Emil", Receiver = s.UserName, Title = "Buy now", Text = "Cheap coins!", Box = 0 });
            s.Messages.Add(new Message { Id = 1, Sender = "Anna", Receiver = s.UserName, Title = "Hello", Text = "Welcome to the zoo!", Box = 0 });

            s.Statistics["visitors"] = 120; s.Statistics["releases"] = 0; s.Statistics["zoo_extensions"] = 0;
            s.Statistics["collected_money"] = 0; s.Statistics["trashcans_emptied"] = 0;
        }

        private static void FillPark(GameState s, Park p, int encX, int encY)
        {
            var enc = Add(s, p, "enclosures", 1, encX, encY, null, new JObject { ["attachement_count"] = 0 });
            Add(s, p, "animals", 1, encX + 2, encY + 2, enc.Id, new JObject { ["current_food"] = 80f, ["current_care"] = 80f, ["current_fun"] = 80f, ["adult_date_delta"] = 0, ["born"] = "2026-01-01 00:00:00", ["gender"] = "male", ["name"] = "Leo" });
            Add(s, p, "enclosureObjects", 1, encX + 1, encY + 3, enc.Id, new JObject { ["charges"] = 5 });
            Add(s, p, "decorations", 1, 80, 70, null, new JObject { ["current_water"] = 90f, ["current_food"] = 0f });
            Add(s, p, "buildings", 1, 80, 80, null, new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 10f, ["fillage"] = 0f });
            for (int y = 30; y <= 47; y++) p.Paths[(37, y)] = 1;
        }

        private static Entity Add(GameState s, Park p, string kind, int templateId, int x, int y, int? enclosure, JObject extra)
        {
            var e = new Entity { Id = s.NextId(), Kind = kind, TemplateId = templateId, X = x, Y = y, EnclosureId = enclosure, Extra = extra };
            p.Entities.Add(e);
            return e;
        }

        private static Card Card(GameState s, int id, string name, string type, int price, int level, string rarity, JObject info)
        {
            var c = new Card { Id = id, Name = name, Type = type, Price = price, Level = level, Rarity = rarity, Info = info ?? new JObject() };
            s.Cards.Add(c);
            return c;
        }

        private static void Tmpl(GameState s, string kind, int id, int cardId, string type, JObject extra)
        {
            s.Templates.Add(new Template { Id = id, CardId = cardId, Kind = kind, Type = type, Extra = extra });
        }

        private static JObject Option(int id, string identifier, int price, string currency)
        {
            return new JObject { ["price_id"] = 100 + id, ["price"] = price, ["min_level"] = 1, ["currency"] = currency, ["buy_option_id"] = id, ["identifier"] = identifier };
        }

        private static string Title(string key)
        {
            var words = key.Split('_');
            for (int i = 0; i < words.Length; i++) if (words[i].Length > 0) words[i] = char.ToUpper(words[i][0]) + words[i].Substring(1);
            return string.Join(" ", words);
        }
    }
}
