/*
 * Tests the local split-screen flow: the lobby toggles readiness per gamepad, and the game screen
 * gives each ready local gamer a viewport and alternating teams. It also covers kill scoring per
 * game mode and the loop from match to end screen and back to the lobby. Helpers build a
 * four-gamer local session with a chosen number of ready gamers, read each ready gamer's
 * LocalPlayerProfile from its Tag, and pump frames until a screen of a given type is active. The
 * constructor and Dispose clear the sound flag, so each Game1 built here starts audio afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    public class SplitScreenTests : IDisposable
    {
        public SplitScreenTests()
        {
            SoundFlag.Clear();
        }

        public void Dispose()
        {
            SoundFlag.Clear();
        }

        static Game1 StartGame()
        {
            Game1 game = new Game1();
            game.RunOneFrame();
            return game;
        }

        static NetworkSession LocalSession(int readyPlayers)
        {
            // Four local gamers always exist, so LocalGamers[0] to [3] can be indexed; only the
            // first readyPlayers of them are marked ready.
            NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, 4, 4);
            for (int i = 0; i < readyPlayers; i++)
                session.LocalGamers[i].IsReady = true;
            return session;
        }

        static LocalPlayerProfile[] Players(NetworkSession session)
        {
            // The profiles come from Tag, which the game screen fills, in LocalGamers order; this
            // is the order the viewport asserts compare against.
            return session.LocalGamers.Where(g => g.IsReady).Select(g => (LocalPlayerProfile)g.Tag).ToArray();
        }

        /// <summary>
        /// Gives up after 600 frames. Exiting screens are skipped, so an old instance of the same
        /// type on its way out is not taken for the new one, and a screen only counts once it is
        /// Active.
        /// </summary>
        static T RunUntil<T>(Game1 game, ScreenManager screenManager) where T : GameScreen
        {
            for (int i = 0; i < 600; i++)
            {
                T screen = screenManager.GetScreens().OfType<T>().FirstOrDefault(s => !s.IsExiting);
                if (screen != null && screen.ScreenState == ScreenState.Active)
                    return screen;
                game.RunOneFrame();
            }
            throw new TimeoutException(typeof(T).Name + " did not come up");
        }

        [Fact]
        public void PadTogglesOnlyItsPlayerAndTheLobbyWaitsForEveryone()
        {
            using (NetworkSession session = LocalSession(0))
            {
                SplitScreenLobby lobby = new SplitScreenLobby(session);
                InputState input = new InputState();
                // Only pad slot 1 holds A down; the other slots stay idle.
                input.CurrentGamePadStates[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A);

                lobby.HandleInput(input);
                // The update after the input runs the lobby's start check. With one gamer of four
                // ready, the session must stay in Lobby.
                lobby.Update(new GameTime(), false, false);

                Assert.Equal(new[] { false, true, false, false }, session.LocalGamers.Select(g => g.IsReady));
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);
            }
        }

        [Fact]
        public void EachReadyPlayerGetsHisViewportAndTeamsAlternate()
        {
            // These are the expected views on a 1280x720 screen. One player gets the whole screen
            // and two get side-by-side halves. Three get two top quarters and a full-width bottom
            // half, and four get quarters.
            Rectangle[][] expected =
            {
                new[] { new Rectangle(0, 0, 1280, 720) },
                new[] { new Rectangle(0, 0, 640, 720), new Rectangle(640, 0, 640, 720) },
                new[] { new Rectangle(0, 0, 640, 360), new Rectangle(640, 0, 640, 360), new Rectangle(0, 360, 1280, 360) },
                new[] { new Rectangle(0, 0, 640, 360), new Rectangle(640, 0, 640, 360), new Rectangle(0, 360, 640, 360), new Rectangle(640, 360, 640, 360) },
            };
            // The map and mode are set before the game screen is built, because it reads them from
            // Program.
            Program.currentMap = 0;
            Program.gameMode = 0;

            using (Game1 game = StartGame())
            {
                ScreenManager screenManager = game.Components.OfType<ScreenManager>().Single();

                for (int ready = 1; ready <= 4; ready++)
                {
                    using (NetworkSession session = LocalSession(ready))
                    {
                        SplitScreenGame splitScreenGame = new SplitScreenGame(session);
                        screenManager.AddScreen(splitScreenGame, null);

                        LocalPlayerProfile[] players = Players(session);
                        Assert.Equal(expected[ready - 1], players.Select(p => p.playerViewPort.Bounds));
                        // Each neighbouring pair of players is on opposite teams.
                        for (int i = 1; i < players.Length; i++)
                            Assert.NotEqual(players[i - 1].isAttacking, players[i].isAttacking);

                        // The screen is removed before its session is disposed, so each round
                        // starts with no game screen left over.
                        screenManager.RemoveScreen(splitScreenGame);
                    }
                }
            }
        }

        /// <summary>
        /// Fires a bullet from just in front of the victim at its body until a hit kills him (a
        /// hit kills or wounds at even odds).
        /// </summary>
        static void ShootDead(Game1 game, LocalPlayerProfile shooter, LocalPlayerProfile victim)
        {
            // Reflection reads the shooter's private bullet list, so bullets can be added straight
            // into the shot manager.
            FieldInfo bulletsField = typeof(DynamicResourcesManager).GetField("bullets", BindingFlags.NonPublic | BindingFlags.Instance);
            List<Bullet> bullets = (List<Bullet>)bulletsField.GetValue(shooter.playerShots);

            // It tries at most 60 frames and stops as soon as the victim is dead, since a single
            // hit may only wound.
            for (int i = 0; i < 60 && !victim.isDead; i++)
            {
                Vector3 target = victim.soldier.boundingSpheres[1].Center;
                Vector3 direction = Vector3.Normalize(target - shooter.playerCamera.cameraPosition);
                // Each bullet starts 20 units short of the target on the line from the shooter's
                // camera and moves at 200, so it reaches the body on the next frames.
                bullets.Add(new Bullet(target - direction * 20, direction, 200f));
                game.RunOneFrame();
            }

            Assert.True(victim.isDead);
            Assert.Equal(shooter.playerName, victim.killedByGamerTag);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void LocalKillScoresByMode(byte gameMode)
        {
            // All match settings are fixed so each InlineData case starts alike: map 0, five
            // minutes and 15 kills.
            Program.currentMap = 0;
            Program.gameMode = gameMode;
            Program.totalGameTimeMilliseconds = 5 * 60000;
            Program.maxKills = 15;

            using (Game1 game = StartGame())
            using (NetworkSession session = LocalSession(3))
            {
                ScreenManager screenManager = game.Components.OfType<ScreenManager>().Single();
                session.StartGame();
                screenManager.AddScreen(new SplitScreenGame(session), null);
                // Three frames let the game screen run its first updates before any shot is fired.
                for (int i = 0; i < 3; i++)
                    game.RunOneFrame();

                // Teams alternate: the first and second players are on opposite teams, the first
                // and third on the same one.
                LocalPlayerProfile[] players = Players(session);
                ShootDead(game, players[0], players[1]);
                Assert.Equal(1, players[0].numberOfKills);

                ShootDead(game, players[0], players[2]);
                // Player 0 already has 1 kill from the enemy. Killing the teammate brings it back
                // to 0 in mode 0, while in mode 1 every kill counts and it becomes 2.
                Assert.Equal(gameMode == 0 ? 0 : 2, players[0].numberOfKills);
            }
        }

        [Fact]
        public void MatchEndsOnEndScreenThenLobbyStartsTheNext()
        {
            Program.currentMap = 0;
            Program.gameMode = 0;
            // A 1 ms match time ends each match almost at once, so the end screen comes up
            // quickly.
            Program.totalGameTimeMilliseconds = 1;

            using (Game1 game = StartGame())
            using (NetworkSession session = LocalSession(4))
            {
                ScreenManager screenManager = game.Components.OfType<ScreenManager>().Single();
                // Everyone is ready, so the lobby starts the match.
                screenManager.AddScreen(new SplitScreenLobby(session), null);

                // Two rounds show the lobby can start a second match after the first.
                for (int match = 0; match < 2; match++)
                {
                    RunUntil<SplitScreenGame>(game, screenManager);
                    Assert.Equal(NetworkSessionState.Playing, session.SessionState);

                    EndSplitScreenGame endScreen = RunUntil<EndSplitScreenGame>(game, screenManager);
                    InputState select = new InputState();
                    // Only keyboard slot 0 presses Enter to leave the end screen.
                    select.CurrentKeyboardStates[0] = new KeyboardState(Keys.Enter);
                    endScreen.HandleInput(select);

                    RunUntil<SplitScreenLobby>(game, screenManager);
                    Assert.Equal(NetworkSessionState.Lobby, session.SessionState);
                    // Going back to the lobby clears every ready flag, so the loop marks all four
                    // ready again to start the next match.
                    Assert.DoesNotContain(session.LocalGamers, g => g.IsReady);

                    foreach (LocalNetworkGamer gamer in session.LocalGamers)
                        gamer.IsReady = true;
                }
            }
        }
    }
}
