using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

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

        [Fact]
        public void PausingStopsTheGameAndResumingWelcomesThePlayerBack()
        {
            using var game = new Game().Started();
            var paused = 0;
            var resumed = 0;
            game.Bus.Subscribe<GamePausedMessage>(each => paused++);
            game.Bus.Subscribe<GameResumedMessage>(each => resumed++);
            var popups = game.Popups();

            FrameLoop.ApplicationPause(true);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, paused);

            FrameLoop.ApplicationPause(false);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, resumed);
            var welcome = (StandardNotificationData)Assert.IsType<ShowTextMessage>(Assert.Single(popups)).Data;
            Assert.Equal(Loca.Get("popup_welcome_back_title"), welcome.Title);
            Assert.Empty(game.Errors);
        }
    }
}
