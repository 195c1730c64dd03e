using System.Collections.Generic;
using System.Linq;
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Npcs;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Trash;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests
{
    public class ParkCareTests
    {
        /// <summary>
        /// The started game once the park's objects are placed.
        /// </summary>
        private static Game Boot(Action<GameServer.GameState> seed = null)
        {
            var game = new Game();
            if (seed != null) game.OnServer(seed);
            game.Started();
            Assert.True(game.RunUntil(() => game.Own.EntityManager.GetEntities().Any(e => e.HasModule<AnimalDataProvider>())), "park objects not placed");
            return game;
        }

        private static GameEntity Find<T>(Game game) => game.Own.EntityManager.GetEntities().First(e => e.HasModule<T>());

        private static GameServer.Entity ServerEntity(Game game, string kind) => game.Server.State.Park.Entities.First(e => e.Kind == kind);

        private static int Coins(Game game) => game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default);

        // A dustbin next to the snack bar: a trash building the stand-in's seed does not have.
        private static void AddDustbin(GameServer.GameState s)
        {
            s.Templates.Add(new GameServer.Template { Id = 9, CardId = 502, Kind = "buildings", Type = "toilet", Extra = new JObject { ["build_duration"] = 30, ["income"] = "0", ["max_income"] = 10, ["building_type"] = "trash", ["allowed_enclosure_building_types"] = 0 } });
            s.Park.Entities.Add(new GameServer.Entity { Id = s.NextId(), Kind = "buildings", TemplateId = 9, X = 90, Y = 80, Extra = new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 8f } });
        }

        // Pin taps on an animal (feed), a plant (water), the park entrance and a shop (collect), a dustbin
        // (empty) and litter on a path (collect); the lazy batch carries them to the server.
        [Fact]
        public void PinTapsCareForTheParkCollectItsMoneyAndItsTrash()
        {
            using var game = Boot(AddDustbin);
            var state = game.Server.State;
            var animal = Find<AnimalDataProvider>(game);
            var plant = Find<DecorationDataProvider>(game);
            var entrance = Find<ParkEntranceModule>(game);
            var buildings = game.Own.EntityManager.GetEntities().Where(e => e.HasModule<BuildingDataProvider>()).ToList();
            var shop = buildings.First(e => e.GetModule<BuildingDataProvider>().BuildingType == BuildingType.FOOD);
            var bin = buildings.First(e => e.GetModule<BuildingDataProvider>().BuildingType == BuildingType.TRASH);
            var trash = game.Service<TrashManager>();
            Assert.True(game.RunUntil(() => trash.TrashEntities.Any()), "no litter dropped");
            animal.GetModule<AnimalDataProvider>().Data.current_food = 0;
            plant.GetModule<DecorationDataProvider>().Data.current_water = 0;
            long xp = state.Xp;
            int coins = Coins(game), serverBalance = state.Balance, parkMoney = (int)state.Park.Money;
            int shopMoney = (int)(float)ServerEntity(game, "buildings").Extra["money"];

            animal.GetModule<PinModule>().PinClicked("feed");
            plant.GetModule<PinModule>().PinClicked("water");
            entrance.GetModule<PinModule>().PinClicked("collect");
            shop.GetModule<PinModule>().PinClicked("collect");
            bin.GetModule<PinModule>().PinClicked("dispose_waste");
            var litter = trash.TrashEntities.Values.First();
            litter.GetModule<PinModule>().PinClicked("dispose_waste");
            Assert.True(game.RunUntil(() => Coins(game) > coins), "lazy batch not answered");

            var server = state.Park.Entities;
            Assert.Equal(100f, (float)server.First(e => e.Kind == "animals").Extra["current_food"]);
            // the feed pin used the enclosure's feeding trough: one charge spent, on the server and in the client
            Assert.Equal(4, (int)server.First(e => e.Kind == "enclosureObjects").Extra["charges"]);
            Assert.Equal(4, Find<EnclosureObjectDataProvider>(game).GetModule<EnclosureObjectDataProvider>().Charges);
            Assert.Equal(100f, (float)server.First(e => e.Kind == "decorations").Extra["current_water"]);
            Assert.Equal(0f, (float)server.Last(e => e.Kind == "buildings").Extra["fillage"]);
            Assert.Equal(0f, (float)server.First(e => e.Kind == "buildings").Extra["money"]);
            Assert.Equal(0f, state.Park.Waste);
            Assert.True(state.Xp > xp);
            // collecting adds exactly what the park and the shop held, on the server and in the shown balance
            Assert.Equal(serverBalance + parkMoney + shopMoney, state.Balance);
            Assert.Equal(coins + parkMoney + shopMoney, Coins(game));
            Assert.DoesNotContain(litter, game.Own.EntityManager.GetEntities());
            // each collection and emptying counts in the server's statistics, which tasks are met on
            foreach (var statistic in new[] { "collected_money_park", "collected_money", "trashcans_emptied", "trash_picked" })
                Assert.Equal(1f, game.OnServer(s => s.Statistics[statistic]));
            Assert.Empty(game.Errors);
        }

        // Values the server stores as whole numbers come as JSON integers (80 rather than 80.0): the lion's needs reach
        // it, so it is not shown starving; the shop shows its collect pin and the plant keeps its water (no water pin).
        [Fact]
        public void WholeNumberValues_AreReadByTheClient()
        {
            using var game = Boot(s =>
            {
                var lion = s.Park.Entities.First(e => e.Kind == "animals");
                lion.Extra["current_food"] = 80;
                lion.Extra["current_care"] = 80;
                lion.Extra["current_fun"] = 80;
                s.Park.Entities.First(e => e.Kind == "buildings").Extra["money"] = 150;
                s.Park.Entities.First(e => e.Kind == "decorations").Extra["current_water"] = 90;
            });
            var data = Find<AnimalDataProvider>(game).GetModule<AnimalDataProvider>().Data;
            Assert.True(data.current_food > 50 && data.current_care > 50 && data.current_fun > 50, data.current_food + " " + data.current_care + " " + data.current_fun);
            var shop = Find<BuildingDataProvider>(game);
            Assert.True(game.RunUntil(() => shop.GetModule<PinModule>().VisiblePins.Contains(BuildingDataProvider.MoneyPin)), "no collect pin");
            Assert.DoesNotContain("water", Find<DecorationDataProvider>(game).GetModule<PinModule>().VisiblePins);
            Assert.Empty(game.Errors);
        }

        // The administration building (unique) under construction for two more hours.
        private static void AddConstruction(GameServer.GameState s)
        {
            s.Park.Entities.Add(new GameServer.Entity { Id = s.NextId(), Kind = "buildings", TemplateId = 3, X = 90, Y = 60, Extra = new JObject { ["completion_delta_time"] = 0, ["next_acc_delta_time"] = 0, ["money"] = 0f, ["fillage"] = 0f, ["_done"] = DateTime.UtcNow.AddHours(2) } });
        }

        private static GameEntity Administration(Game game) => game.Own.EntityManager.GetEntities().First(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().BuildingType == BuildingType.ADMINISTRATION);

        // Presses a context menu button of the entity (found by icon) and answers the popups it opens with their first button.
        private static List<ShowPopupMessage> Press(Game game, GameEntity entity, string icon)
        {
            var popups = game.Popups();
            var config = entity.GetModules<IContextMenuButtonProvider>().SelectMany(p => p.GetButtonConfig()).First(c => c.Icon == icon);
            config.ClickDelegate(null);
            return popups;
        }

        // The construction pin accelerates the building by the bonus; "finish" pays the fee and completes it,
        // which enables the administration.
        [Fact]
        public void ConstructionIsAcceleratedAndFinished()
        {
            using var game = Boot(AddConstruction);
            var state = game.Server.State;
            var site = Administration(game);
            var building = site.GetModule<BuildingDataProvider>();
            var server = state.Park.Entities.Last(e => e.Kind == "buildings");
            int remaining = GameServer.Formats.Remaining(server);
            Assert.True(game.RunUntil(() => site.GetModule<PinModule>().VisiblePins.Contains("build")), "no construction pin");

            site.GetModule<PinModule>().PinClicked("build");
            Assert.InRange(building.Data.CompletionTime.GetRemainingSeconds(), remaining - 610, remaining - 590);
            Assert.True(game.RunUntil(() => game.OnServer(s => GameServer.Formats.Remaining(server, "_next_acc")) > 590), "acceleration not sent");
            Assert.InRange(GameServer.Formats.Remaining(server), remaining - 610, remaining - 590);

            int premium = state.Premium;
            var popups = Press(game, site, "fertigstellen_n");
            Game.Click(popups.Single());
            Assert.True(game.RunUntil(() => !building.Data.UnderConstruction && game.Own.ParkManager.ParkData.CanAdminister), "not finished");
            Assert.True(game.RunUntil(() => game.OnServer(s => s.Xp) > 350), "uniqueBuildingFinished not sent");

            // fee: 1 premium + 1 per started 24 hours left
            Assert.Equal(premium - 2, state.Premium);
            Assert.Equal(premium - 2, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
            Assert.Equal(0, GameServer.Formats.Remaining(server));
            Assert.Empty(game.Errors);
        }

        // The server keeps an acceleration's cool-down of 600 s: at a login 500 s after one, "accelerate" is off for the
        // 100 s left.
        [Fact]
        public void AccelerationCoolDown_GoesOnAfterALogin()
        {
            using var game = Boot(s => { AddConstruction(s); s.Park.Entities.Last().Extra["_next_acc"] = DateTime.UtcNow.AddSeconds(100); });
            var site = Administration(game);
            Assert.False(site.GetModule<ConstructionModule>().GetButtonConfig().Single(c => c.Icon == "beschleunigen_n").Enabled);
            Assert.InRange(site.GetModule<BuildingDataProvider>().Data.AccelerationTime.GetRemainingSeconds(), 90, 101);
            Assert.Empty(game.Errors);
        }

        // A fee the premium balance cannot cover is refused before the server is asked; the building stays a site.
        [Fact]
        public void FinishingWithoutEnoughPremiumIsRefused()
        {
            using var game = Boot(s => { AddConstruction(s); s.Premium = 1; });
            var site = Administration(game);

            var popups = Press(game, site, "fertigstellen_n");
            game.RunUntil(() => false, 1);

            Assert.Contains(popups, p => p.Data is StandardNotificationData d && d.Content == "purchase_error_balance_premium_text");
            Assert.True(site.GetModule<BuildingDataProvider>().Data.UnderConstruction);
            Assert.Equal(1, game.Server.State.Premium);
            Assert.NotEqual(0, GameServer.Formats.Remaining(game.Server.State.Park.Entities.Last(e => e.Kind == "buildings")));
            Assert.Empty(game.Errors);
        }

        // An expansion button's request (ParkExpansions.ExpandBuildingZone) for the first expansion pays its fee and
        // widens the park; the next one costs more than the balance left and is refused.
        [Fact]
        public void ParkIsExpandedOnceTheBalanceCoversTheFee()
        {
            using var game = Boot();
            var state = game.Server.State;
            var park = game.Own.ParkManager;
            var payment = game.Service<IPaymentManager>();
            int width = park.ParkData.cell_width, coins = Coins(game);
            var resized = 0;
            game.Bus.Subscribe<ParkResizeMessage>(m => resized++);
            Func<List<ShowPopupMessage>> expand = () =>
            {
                var popups = game.Popups();
                var fee = payment.GetBuyOption(ParkExpansions.EXPAND_PARK_FEE_BASEIDENTIFIER + park.ParkData.Expansions);
                payment.ExecuteRequest(new ExpandBuildingZoneRequest(park, game.Service<IStatistics>(), new[] { fee }, "se", payment.PaymentService));
                return popups;
            };

            expand();
            Assert.True(game.RunUntil(() => resized > 0), "park not resized");
            Assert.Equal(width + 20, park.ParkData.cell_width);
            Assert.Equal(1, park.ParkData.Expansions);
            Assert.Equal(width + 20, state.Park.Width);
            Assert.Equal(coins - 2000, state.Balance);
            Assert.Equal(coins - 2000, Coins(game));
            Assert.True(game.RunUntil(() => game.Service<IStatistics>().GetStatValue("zoo_extensions") == 1), "statistic not refreshed");

            var refused = expand();
            game.RunUntil(() => false, 0.5);
            Assert.Contains(refused, p => p.Data is StandardNotificationData d && d.Content == "purchase_error_balance_default_text");
            Assert.Equal(1, state.Park.Expansions);
            Assert.Equal(coins - 2000, state.Balance);
            Assert.Empty(game.Errors);
        }

        // Answers CardManager.SellCard's popup with OK on a sell notification showing the given amount and option.
        private static void SellOrRelease(Game game, ICard card, int amount, bool sell)
        {
            var popups = game.Popups();
            game.Service<ICardManager>().SellCard(card);
            var popup = new GameObject("sell").AddComponent<SellCardNotification>();
            popup.Card = card;
            popup.SellAmount = amount;
            popup.SellToggle = new GameObject("toggle").AddComponent<UIToggle>();
            popup.SellToggle.value = sell;
            Game.Click(popups.Single(p => p.PopupType == typeof(SellCardNotification)), 0, popup);
        }

        // Selling cards pays amount * sell price * sell_price_factor (per stack); releasing an animal gives xp.
        [Fact]
        public void CardsAreSoldForTheSellPriceAndAnimalsReleasedForXp()
        {
            using var game = Boot(s => s.AnimalActions[("released", 1)] = 2);   // two lions released in earlier sessions
            var state = game.Server.State;
            var cards = game.Service<ICardManager>();
            var flowers = cards.GetCard(401);
            var lion = cards.GetCard(101);
            int coins = Coins(game), balance = state.Balance, price = flowers.Price.SellPrice;
            long xp = state.Xp;
            float factor = game.Service<IGameConstants>().GetNumber("sell_price_factor");

            SellOrRelease(game, flowers, 2, false);
            SellOrRelease(game, lion, 1, false);
            Assert.True(game.RunUntil(() => Coins(game) != coins && cards.GetCard(101).Count == 1), "not sold and released");

            int earned = (int)(2 * (price * factor / flowers.stack_size));
            Assert.Equal(25, earned);
            Assert.Equal(balance + earned, state.Balance);
            Assert.Equal(coins + earned, Coins(game));
            Assert.Equal(0, state.CountOf(401));
            Assert.Equal(0, cards.GetCard(401).Count);
            Assert.Equal(1, state.CountOf(101));
            Assert.Equal(xp + lion.ReleaseXp, state.Xp);
            Assert.Equal(1, game.Service<IStatistics>().GetStatValue("releases"));
            Assert.Equal(1f, game.OnServer(s => s.Statistics["releases"]));
            Assert.Equal(3, game.Service<IStatistics>().GetActionAmount("released", 1));   // what a "release" lion task counts
            Assert.Equal(3, state.AnimalActions[("released", 1)]);
            Assert.Empty(game.Errors);
        }

        // A baby whose adult date has passed grows up on a simulation update: the server turns it into the adult,
        // the client replaces the baby by an adult entity and tells the player.
        [Fact]
        public void BabyAnimalGrowsUp()
        {
            int babyId = 0;
            using var game = Boot(s =>
            {
                var enclosure = s.Park.Entities.First(e => e.Kind == "enclosures");
                var baby = new GameServer.Entity { Id = babyId = s.NextId(), Kind = "animals", TemplateId = 3, X = enclosure.X + 1, Y = enclosure.Y + 1, EnclosureId = enclosure.Id,
                    Extra = new JObject { ["current_food"] = 80f, ["current_care"] = 80f, ["current_fun"] = 80f, ["adult_date_delta"] = 0, ["born"] = "2026-01-01 00:00:00", ["gender"] = "female", ["name"] = "Cub",
                        ["adult_date"] = GameServer.Formats.Date(DateTime.Now.AddSeconds(2)) } };
                s.Park.Entities.Add(baby);
            });
            var state = game.Server.State;
            var popups = game.Popups();
            Func<IEnumerable<AnimalDataProvider>> animals = () => game.Own.EntityManager.GetEntities().Select(e => e.GetModule<AnimalDataProvider>()).Where(a => a != null && a.Id == babyId);
            Assert.True(animals().Single().IsBaby);

            Assert.True(game.RunUntil(() => animals().Any(a => !a.IsBaby)), "the baby did not grow up");

            var adult = animals().Single();
            Assert.Equal(1, adult.AnimalID);
            Assert.NotNull(adult.EnclosureEntity);
            Assert.Equal(1, state.Park.Entities.Single(e => e.Id == babyId).TemplateId);
            Assert.Contains(popups, p => p.Data is StandardNotificationData d && d.Title == "notification_baby_grown_title");
            Assert.Empty(game.Errors);
        }

        // An NPC card is spawned into the park (addNpc); tapping its pin uses it (useNpc): the reward is paid
        // and the cooldown starts, which greys its context button.
        [Fact]
        public void NpcIsSpawnedUsedForItsRewardAndRemoved()
        {
            using var game = Boot();
            var state = game.Server.State;
            var cards = game.Service<ICardManager>();
            Func<GameEntity> npc = () => game.Own.EntityManager.GetEntities().FirstOrDefault(e => e.HasModule<NpcDataProvider>());

            game.Service<NpcManager>().Spawn(cards.GetCard(901));
            Assert.True(game.RunUntil(() => npc() != null && npc().GetModule<PinModule>().VisiblePins.Contains("npcStar")), "no npc");
            var server = state.Park.Entities.Single(e => e.Kind == "npcs");
            Assert.Equal(server.Id, npc().GetModule<NpcDataProvider>().Data.id);
            Assert.Equal(0, state.CountOf(901));
            Assert.Equal(0, cards.GetCard(901).Count);

            int coins = Coins(game), balance = state.Balance;
            long xp = state.Xp;
            npc().GetModule<PinModule>().PinClicked("npcStar");
            Assert.True(game.RunUntil(() => Coins(game) > coins), "npc not used");

            Assert.Equal(balance + 50, state.Balance);
            Assert.Equal(coins + 50, Coins(game));
            Assert.Equal(xp + 10, state.Xp);
            Assert.InRange(npc().GetModule<NpcDataProvider>().Data.cooldown_expires_delta.Value, 3500, 3600);
            Assert.False(npc().GetModule<NpcDataProvider>().GetButtonConfig().Single().Enabled);

            // removed from its context menu (what ContextMenuBase.RemoveEntity does): the card comes back
            var clown = npc();
            clown.GetModule<NpcDataProvider>().CommitEntityRemoval();
            clown.EntityManager.RemoveEntity(clown);
            Assert.Null(npc());
            Assert.True(game.RunUntil(() => cards.GetCard(901).Count == 1), "npc not removed");
            Assert.DoesNotContain(state.Park.Entities, e => e.Kind == "npcs");
            Assert.Equal(1, state.CountOf(901));
            Assert.Empty(game.Errors);
        }
    }
}
