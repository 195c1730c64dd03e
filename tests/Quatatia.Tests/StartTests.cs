using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Messages;

namespace Quatatia.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BootstrapLogsInAndLoadsTheOwnPark(bool stonies)
        {
            using var game = new Game(stonies).Started();
            var ticks = 0;
            game.Bus.Subscribe<SimTickMessage>(tick => ticks++);
            Assert.True(game.RunUntil(() => ticks > 0), "no simulation tick");

            Assert.True(game.Service<IInitializer>().AllInitialized);
            Assert.True(game.Own.EntityManager.GetEntities().Count() >= game.Server.State.Park.Entities.Count);
            Assert.NotEmpty(game.Service<ICardManager>().GetCards());
            Assert.Empty(game.Errors);
        }
    }
}
