/*
 * Drives single menu screens with made-up keyboard input and steps real game frames to check menu
 * navigation and the settings written to the static Program fields. It also covers screen state
 * transitions and how the pause menu leaves a match with or without a network session. Menus move
 * with Up and Down and confirm with Enter or Space, so each run of Press calls traces a cursor
 * path whose effect is asserted afterwards. Tests that change Program's shared statics put them
 * back in finally blocks, because other tests and the camera read the same fields.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// An input state where the given keys went down this frame, for every player.
        /// </summary>
        static InputState Press(params Keys[] keys)
        {
            InputState input = new InputState();
            // Filling all MaxInputs slots means the press is seen whichever player the screen
            // listens to, such as PlayerIndex.Two below.
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(keys);
            return input;
        }

        /// <summary>
        /// Steps the game one frame at a time, so transitions that play out over many updates can
        /// finish before a test asserts.
        /// </summary>
        static void Run(Game game, int frames)
        {
            for (int i = 0; i < frames; i++)
                game.RunOneFrame();
        }

        [Fact]
        public void ControllerSettingsMenuWrapsBothWaysAndFlipsTheAxesCameraReads()
        {
            // The finally block matters because the test writes Program.invertedAxisX and
            // invertedAxisY, which are static arrays shared with every other test.
            try
            {
                // Up from the first entry wraps to Back, which cancels the menu.
                ControllerSettingsScreen screen = new ControllerSettingsScreen(PlayerIndex.Two);
                screen.HandleInput(Press(Keys.Up));
                screen.HandleInput(Press(Keys.Enter));
                Assert.True(screen.IsExiting);

                // Down from Back wraps to the first entry.
                screen = new ControllerSettingsScreen(PlayerIndex.Two);
                // Up wraps to Back and Down wraps to the first entry. Enter toggles that entry,
                // Down moves to the second entry, and Space confirms it too. Together the two
                // toggles flip both axes for slot 1 (player Two) only.
                screen.HandleInput(Press(Keys.Up));
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Enter));
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Space));

                Assert.Equal(new[] { false, true, false, false }, Program.invertedAxisX);
                Assert.Equal(new[] { false, true, false, false }, Program.invertedAxisY);
                // Toggling an option leaves the menu open; only Escape, tested next, makes it
                // exit.
                Assert.False(screen.IsExiting);

                screen.HandleInput(Press(Keys.Escape));
                Assert.True(screen.IsExiting);
            }
            finally
            {
                // Clearing all four slots resets every player to uninverted, whatever the asserts
                // above did.
                System.Array.Clear(Program.invertedAxisX, 0, 4);
                System.Array.Clear(Program.invertedAxisY, 0, 4);
            }
        }

        [Fact]
        public void InvertedXAxisFlipsTheTurnCameraApplies()
        {
            using (Game1 game = new Game1())
            {
                // One frame runs first so the game is set up before the Valley map and the camera
                // load content.
                Run(game, 1);
                IMap map = new Valley(game.Content, game.GraphicsDevice);
                // The total time is one second and the elapsed time is 1/60 s, which is one frame
                // at 60 fps.
                GameTime gameTime = new GameTime(System.TimeSpan.FromSeconds(1), System.TimeSpan.FromSeconds(1.0 / 60));
                float[] sideways = new float[2];
                try
                {
                    // Pass 0 runs uninverted and pass 1 inverted. Each pass uses a fresh camera
                    // facing Vector3.Forward, so the X part of its direction after one input step
                    // measures the sideways turn.
                    for (int inverted = 0; inverted < 2; inverted++)
                    {
                        // The mouse moved 20 pixels to the right since the last frame.
                        Program.invertedAxisX[0] = inverted == 1;
                        Camera camera = new Camera(game.Content, Vector3.Zero, Vector3.Forward, Vector3.Up, game.GraphicsDevice);
                        // The real mouse is read and the previous state is set 20 pixels to the
                        // left of it. That gives a +20 X delta wherever the cursor sits, with no Y
                        // delta, so only the yaw changes.
                        MouseState now = Mouse.GetState();
                        camera.prevMouseState = new MouseState(now.X - 20, now.Y, now.ScrollWheelValue, ButtonState.Released,
                            ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                        camera.PlayerInput(gameTime, map, PlayerIndex.One);
                        sideways[inverted] = camera.cameraDirection.X;
                    }
                }
                finally
                {
                    Program.invertedAxisX[0] = false;
                }

                // Uninverted, a move to the right must turn the view toward +X by a visible
                // amount.
                Assert.True(sideways[0] > 0.001f);
                // Inverted, the turn must be the mirror image to four decimal places; for example
                // 0.05 uninverted must be -0.05 inverted.
                Assert.Equal(-sideways[0], sideways[1], 4);
            }
        }

        [Fact]
        public void SettingsCycleAndSaveWriteProgram()
        {
            // The starting values put each entry at an edge: map 2 wraps to 0, time 9 minutes
            // steps to 10 and then 15, and max kills 60 wraps to 1.
            Program.gameMode = 0;
            Program.currentMap = 2;
            Program.totalGameTimeMilliseconds = 9 * 60000;
            Program.maxKills = 60;
            try
            {
                NetworkSettingsScreen screen = new NetworkSettingsScreen();
                screen.HandleInput(Press(Keys.Enter));  // map: Fortrest wraps to Valley
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Enter));  // mode: Deathmatch adds the max kills entry
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Enter));  // time: 9 -> 10
                screen.HandleInput(Press(Keys.Enter));  // time: 10 -> 15
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Enter));  // max kills: 60 wraps to 1
                // Nothing is written yet: the screen holds the new values until save, so
                // Program.currentMap is still 2.
                Assert.Equal(2, Program.currentMap);

                // Save sits one entry further down because the max kills entry appeared when the
                // mode changed.
                screen.HandleInput(Press(Keys.Down));
                screen.HandleInput(Press(Keys.Enter));  // save and exit

                // After saving, every field holds the value cycled above, and gameMode 1 is the
                // mode that shows max kills.
                Assert.Equal(0, Program.currentMap);
                Assert.Equal(1, Program.gameMode);
                Assert.Equal(15 * 60000, Program.totalGameTimeMilliseconds);
                Assert.Equal(1, Program.maxKills);
                Assert.True(screen.IsExiting);
            }
            finally
            {
                // Resets the shared settings to map 0, mode 0, five minutes and 15 kills.
                Program.gameMode = 0;
                Program.currentMap = 0;
                Program.totalGameTimeMilliseconds = 5 * 60000;
                Program.maxKills = 15;
            }
        }

        [Fact]
        public void ScreensTransitionOnCoverThoseBelowAndAreRemovedOnExit()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                ScreenManager manager = game.Components.OfType<ScreenManager>().Single();
                GameScreen mainMenu = manager.GetScreens().Last();

                OptionScreen options = new OptionScreen();
                manager.AddScreen(options, null);
                // Sixty frames give the options screen time to finish transitioning on.
                Run(game, 60);

                Assert.Equal(ScreenState.Active, options.ScreenState);
                // A full screen that is not a popup hides the main menu below it.
                Assert.Equal(ScreenState.Hidden, mainMenu.ScreenState);

                // A popup covers nothing: the menu beneath stays shown.
                AboutTheGameScreen popup = new AboutTheGameScreen();
                manager.AddScreen(popup, null);
                Run(game, 30);

                Assert.Equal(ScreenState.Active, popup.ScreenState);
                Assert.Equal(ScreenState.Active, options.ScreenState);

                // Both screens exit together; once they finish transitioning off they are removed,
                // leaving only the two start-up screens.
                popup.ExitScreen();
                options.ExitScreen();
                Run(game, 60);

                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             manager.GetScreens().Select(s => s.GetType()));
                // With nothing covering it, the main menu becomes active again.
                Assert.Equal(ScreenState.Active, mainMenu.ScreenState);
            }
        }

        [Fact]
        public void PauseMenuWithoutSessionResumesOrQuitsToTheMainMenu()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                ScreenManager manager = game.Components.OfType<ScreenManager>().Single();

                // A null session means there is no network game. The first entry resumes, so Enter
                // closes only the pause menu.
                PauseMenuScreen pause = new PauseMenuScreen(null);
                manager.AddScreen(pause, PlayerIndex.One);
                pause.HandleInput(Press(Keys.Enter));
                Assert.True(pause.IsExiting);

                pause = new PauseMenuScreen(null);
                manager.AddScreen(pause, PlayerIndex.One);
                // This snapshot is taken so the test can later show that the background and main
                // menu here were replaced, not reused.
                GameScreen[] before = manager.GetScreens();
                // The second entry quits; the 90 frames that follow let the screens transition off
                // and the new ones come up.
                pause.HandleInput(Press(Keys.Down));
                pause.HandleInput(Press(Keys.Enter));
                Run(game, 90);

                GameScreen[] after = manager.GetScreens();
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             after.Select(s => s.GetType()));
                // No screen from before survives, so the background and main menu left are new
                // instances.
                Assert.Empty(after.Intersect(before));
            }
        }

        [Fact]
        public void HostPauseMenuReturnsToLobbyOrEndsTheSession()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                ScreenManager manager = game.Components.OfType<ScreenManager>().Single();
                // A local session with up to four gamers is registered as a service, so the quit
                // path can find it and remove it again.
                NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, 4, 4);
                game.Services.AddService(typeof(NetworkSession), session);
                // Starting the game moves the session to Playing, so the return to Lobby below can
                // be seen.
                session.StartGame();

                PauseMenuScreen pause = new PauseMenuScreen(session);
                manager.AddScreen(pause, PlayerIndex.One);
                // With a session, the second entry returns everyone to the lobby instead of
                // quitting.
                pause.HandleInput(Press(Keys.Down));
                pause.HandleInput(Press(Keys.Enter));
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);
                Assert.True(pause.IsExiting);

                // End Session is the last entry.
                pause = new PauseMenuScreen(session);
                manager.AddScreen(pause, PlayerIndex.One);
                // Up from the first entry wraps to the last one.
                pause.HandleInput(Press(Keys.Up));
                pause.HandleInput(Press(Keys.Enter));
                Run(game, 90);

                // Ending the session disposes it, drops the service, and leaves only the start-up
                // screens.
                Assert.True(session.IsDisposed);
                Assert.Null(game.Services.GetService(typeof(NetworkSession)));
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             manager.GetScreens().Select(s => s.GetType()));
            }
        }
    }
}
