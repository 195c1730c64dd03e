using System;
using System.Linq;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Trash;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quatatia.Tests
{
    public class ParkCareTests
    {
        /// <summary>
        /// The started game once the park's objects are placed. No sound files are shipped, and a sound effect whose
        /// clip is missing is logged as an error that ends the game; the player's sound-effects switch is turned off.
        /// </summary>
        private static Game Boot(Action<GameServer.GameState> seed = null)
        {
            var game = new Game();
            if (seed != null) seed(game.Server.State);
            game.Started();
            Assert.True(game.RunUntil(() => game.Own.EntityManager.GetEntities().Any(e => e.HasModule<AnimalDataProvider>())), "park objects not placed");
            SoundManager.SoundEnabled = false;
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

        // Job 9: pin taps on an animal (feed), a plant (water), the park entrance and a shop (collect), a dustbin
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
            Assert.Equal(100f, (float)server.First(e => e.Kind == "decorations").Extra["current_water"]);
            Assert.Equal(0f, (float)server.Last(e => e.Kind == "buildings").Extra["fillage"]);
            Assert.Equal(0f, (float)server.First(e => e.Kind == "buildings").Extra["money"]);
            Assert.Equal(0f, state.Park.Waste);
            Assert.True(state.Xp > xp);
            // collecting adds exactly what the park and the shop held, on the server and in the shown balance
            Assert.Equal(serverBalance + parkMoney + shopMoney, state.Balance);
            Assert.Equal(coins + parkMoney + shopMoney, Coins(game));
            Assert.DoesNotContain(litter, game.Own.EntityManager.GetEntities());
            Assert.Empty(game.Errors);
        }
    }
}
