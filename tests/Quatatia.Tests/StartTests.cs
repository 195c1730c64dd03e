/*
 * Starts a full game and checks, by driving it until a condition holds, that the boot path,
 * decimal parsing and pause handling all work. Each test builds a started Game in a using block so
 * it is disposed at the end. It then subscribes to the game's bus or reads its popups before
 * acting, so that nothing published during the action is missed. Every test ends by requiring that
 * the game recorded no errors.
 */
using System.Globalization;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace Quatatia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The boot path must hold for both values of the constructor flag, so the theory runs once
        /// with each.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BootstrapLogsInAndLoadsTheOwnPark(bool stonies)
        {
            using var game = new Game(stonies).Started();
            var ticks = 0;
            // The counter is subscribed before running, so the first tick is counted; the assert
            // fails if RunUntil gives up before any tick arrives.
            game.Bus.Subscribe<SimTickMessage>(tick => ticks++);
            Assert.True(game.RunUntil(() => ticks > 0), "no simulation tick");

            Assert.True(game.Service<IInitializer>().AllInitialized);
            // Using >= rather than == lets the local park hold entities beyond those in the server
            // state, while still needing at least as many.
            Assert.True(game.Own.EntityManager.GetEntities().Count() >= game.Server.State.Park.Entities.Count);
            Assert.NotEmpty(game.Service<ICardManager>().GetCards());
            Assert.Empty(game.Errors);
        }

        // On a device with comma decimals the server's "1.5" still reads as 1.5.
        [Fact]
        public void ACommaDecimalDeviceReadsTheServersDecimalNeeds()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma for decimals and a dot for grouping, so a culture-sensitive parse
            // of "1.5" would give 15 instead of 1.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var game = new Game().Started();
                Assert.True(game.RunUntil(() => game.Own.EntityManager.GetEntities().Any(e => e.HasModule<AnimalDataProvider>())), "no animal placed");
                // The filter on null keeps only entities whose module lookup found an
                // AnimalDataProvider.
                var lion = game.Own.EntityManager.GetEntities().Select(e => e.GetModule<AnimalDataProvider>()).First(a => a != null);
                Assert.Equal(1.5f, lion.Template.need_food);
                Assert.Empty(game.Errors);
            }
            finally
            {
                // Restoring the culture in finally keeps de-DE from leaking into later tests, even
                // when an assert throws.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PausingStopsTheGameAndResumingWelcomesThePlayerBack()
        {
            using var game = new Game().Started();
            var paused = 0;
            var resumed = 0;
            game.Bus.Subscribe<GamePausedMessage>(each => paused++);
            game.Bus.Subscribe<GameResumedMessage>(each => resumed++);
            // Popups are captured before pausing so that anything shown during the pause and
            // resume cycle is recorded.
            var popups = game.Popups();

            FrameLoop.ApplicationPause(true);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, paused);

            FrameLoop.ApplicationPause(false);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, resumed);
            // Assert.Single requires exactly one popup across the whole cycle, so pausing itself
            // must show none.
            var welcome = (StandardNotificationData)Assert.IsType<ShowTextMessage>(Assert.Single(popups)).Data;
            Assert.Equal(Loca.Get("popup_welcome_back_title"), welcome.Title);
            Assert.Empty(game.Errors);
        }
    }
}
