/*
 * Boots the real game for five frames and checks the screen stack it settles into: the background
 * at the bottom and the main menu on top. It also checks that the debug manager and the message
 * display are registered as game services.
 */
using System.Linq;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    public class GameStartTests
    {
        [Fact]
        public void StartShowsMainMenuOverBackground()
        {
            using (Game1 game = new Game1())
            {
                for (int i = 0; i < 5; i++)
                    game.RunOneFrame();

                // Single throws if the game holds no ScreenManager component or more than one, so
                // this also checks there is exactly one.
                ScreenManager screenManager = game.Components.OfType<ScreenManager>().Single();
                GameScreen[] screens = screenManager.GetScreens();

                Assert.IsType<BackgroundScreen>(screens[0]);
                Assert.IsType<MainMenuScreen>(screens.Last());
                Assert.NotNull(game.Services.GetService(typeof(GameDebugTools.DebugManager)));
                Assert.NotNull(game.Services.GetService(typeof(IMessageDisplay)));
            }
        }
    }
}
