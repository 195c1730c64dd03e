using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using Xunit;

namespace Quatatia.Tests
{
    public class ParkPlacementTests
    {
        // Boots and waits for the complete park. No art is shipped, so no sound clip can load: the sound is switched off as the settings screen does.
        private static Game Boot()
        {
            var game = new Game();
            bool loaded = false;
            game.Bus.Subscribe<ParkMessage>(each => loaded = true);
            // the park is complete (paths, entities, enclosure contents) once ParkMessage is out
            Assert.True(game.Started().RunUntil(() => loaded), "park not loaded");
            SoundManager.SoundEnabled = false;
            return game;
        }

        private static ICard Card(Game game, int id) => game.Service<ICardManager>().GetShopCards().First(each => each.Id == id);

        private static int ServerCount(Game game, int cardId) => game.Server.State.CountOf(cardId);

        // Job 4: a card from the card bar/shop is placed (CardBar/ShopWindow start CardPlacementInputmode; the
        // placement button confirms with SMInputModeStopByOK).
        [Fact]
        public void PlacingACard_CreatesTheEntityOnTheServerAndInThePark()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var card = Card(game, 401);
            var mode = new CardPlacementInputmode(card, game.Service<IFactoryManager>(), false, false, true);
            input.StartInputMode(mode);
            game.RunUntil(() => false, 0.2);
            input.InjectCurrentCell(Cell.GetCell(70, 70));
            input.StopInputMode(InputModeStop.SMInputModeStopByOK);

            Assert.True(game.RunUntil(() => game.Server.State.Park.Entities.Any(e => e.Kind == "decorations" && e.X == 70 && e.Y == 70) && card.Count == 1, 10), string.Join("\n", game.Errors));
            Assert.Equal(1, ServerCount(game, 401));
            Assert.Equal(GameEntityState.Placed, mode.Entity.CurrentState);
            Assert.Contains(game.Own.EntityManager.GetEntities(), e => e == mode.Entity);
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }

        // Job 5: a path card lays a 2x2 path block; the "…none" path card clears one (PathPlacementInputMode).
        [Fact]
        public void PlacingAndRemovingPaths_ChangesTheServerPathsAndTheGround()
        {
            using var game = Boot();
            var input = game.Service<IInputManager>();
            var paths = game.Own.PathManager;
            var sand = Card(game, 601);

            input.StartInputMode(new PathPlacementInputMode(sand));
            input.InjectCurrentCell(Cell.GetCell(70, 66));
            input.StopInputMode(InputModeStop.SMInputModeStopByOK);
            Assert.True(game.RunUntil(() => sand.Count == 1, 10), string.Join("\n", game.Errors));
            Assert.Equal(1, game.Server.State.Park.Paths[(35, 33)]);
            Assert.Equal(601, paths.GetPathCardId(Cell.GetCell(71, 67)));

            input.StartInputMode(new PathPlacementInputMode(Card(game, 603)));
            input.InjectCurrentCell(Cell.GetCell(74, 60));
            input.StopInputMode(InputModeStop.SMInputModeStopByOK);
            Assert.True(game.RunUntil(() => !game.Server.State.Park.Paths.ContainsKey((37, 30)), 10), string.Join("\n", game.Errors));
            Assert.Equal(0, paths.GetPathCardId(Cell.GetCell(74, 60)));
            Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
        }
    }
}
