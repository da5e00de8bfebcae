/*
 * Runs a system-link host and joiner in one process. The tests check the lobby start, settings and
 * team sync, and how AssaultModeLogic passes deaths and barrel pickups between the two sides. They
 * also check the end conditions and kill counting of both mode logics. The constructor opens a
 * TcpListener on port 0 to get a free loopback port, stops it, and passes the number on through
 * PELTELIO_SYSTEMLINK_PORT; Dispose clears that variable. Neither side runs on its own thread, so
 * every wait goes through Until, which keeps pumping the game or the sessions until a condition
 * holds or 90 seconds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Audio3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    /// <summary>
    /// A host and a joiner in this process over loopback, on a free port, as two programs would
    /// have them.
    /// </summary>
    public class SystemLinkTests : IDisposable
    {
        public SystemLinkTests()
        {
            SoundFlag.Clear();
            // Port 0 makes the system pick a free port; the listener is stopped so the sessions
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Environment.SetEnvironmentVariable("PELTELIO_SYSTEMLINK_PORT", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
            probe.Stop();
        }

        public void Dispose()
        {
            SoundFlag.Clear();
            Environment.SetEnvironmentVariable("PELTELIO_SYSTEMLINK_PORT", null);
        }

        /// <summary>
        /// The condition is checked before each step, so one that already holds runs no step at
        /// all. The one-millisecond sleep paces the loop, and the assert fails the test after 90
        /// seconds.
        /// </summary>
        static void Until(Func<bool> condition, Action step)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < 90000, "timed out");
                step();
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>Finds and joins the host's session while the host is pumped.</summary>
        static NetworkSession Join(Action pumpHost)
        {
            // The search asks for room for one local gamer; the host is pumped while it runs so it
            // can answer.
            IAsyncResult find = NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null);
            Until(() => find.IsCompleted, pumpHost);
            // Single expects exactly one session on the link, the one this test's host created.
            IAsyncResult join = NetworkSession.BeginJoin(NetworkSession.EndFind(find).Single(), null, null);
            Until(() => join.IsCompleted, pumpHost);
            return NetworkSession.EndJoin(join);
        }

        class TestMap : IMap
        {
            /// <summary>
            /// The map is empty: it has no buildings, and its item array is sized to the barrel
            /// count for the tests to fill.
            /// </summary>
            public TestMap(Game game, byte barrels) : base(game.Content, game.GraphicsDevice, Vector3.Zero)
            {
                buildings = new List<Building>();
                numberOfBarrels = barrels;
                items = new Item[barrels];
            }

            /// <summary>
            /// Update and Draw do nothing, so the map is only data for the mode logic to read and
            /// change.
            /// </summary>
            public override void Update(GameTime gameTime) { }
            public override void Draw(GameTime gameTime, Matrix view, Matrix projection, Matrix viewProj, Vector3 cameraPosition) { }
        }

        /// <summary>Every hit kills.</summary>
        class Deadly : Random
        {
            /// <summary>
            /// Only NextDouble is overridden, and it always returns the lowest possible roll.
            /// </summary>
            public override double NextDouble() { return 0; }
        }

        [Fact]
        public void LobbyStartsWhenEveryoneIsReadyAndBothProgramsReachTheMatch()
        {
            // These are the host's match settings; the joiner must end up with the same ones.
            Program.gameMode = 1;
            Program.currentMap = 0;
            Program.maxKills = 3;
            Program.isAttackingTeam = true;

            using (Game1 game = new Game1())
            using (NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8))
            {
                game.RunOneFrame();
                ScreenManager hostScreens = game.Components.OfType<ScreenManager>().Single();
                // The host's lobby runs in the game's own screen manager, so each game frame also
                // pumps the host session.
                hostScreens.AddScreen(new LobbyScreen(host), null);

                using (NetworkSession joiner = Join(game.RunOneFrame))
                {
                    // The joiner has no screen yet, so it is updated by hand until each side sees
                    // both gamers.
                    Until(() => host.AllGamers.Count == 2 && joiner.AllGamers.Count == 2, () => { game.RunOneFrame(); joiner.Update(); });

                    // Only the joiner is ready: the host's lobby waits.
                    joiner.LocalGamers[0].IsReady = true;
                    // Thirty frames with only the joiner ready show the host lobby waits for every
                    // gamer.
                    for (int i = 0; i < 30; i++)
                    {
                        game.RunOneFrame();
                        joiner.Update();
                    }
                    Assert.Equal(NetworkSessionState.Lobby, host.SessionState);

                    host.LocalGamers[0].IsReady = true;
                    // Once the host is ready too, the match starts and the Playing state reaches
                    // the joiner.
                    Until(() => joiner.SessionState == NetworkSessionState.Playing, () => { game.RunOneFrame(); joiner.Update(); });

                    // The joiner's own settings differ (the host has already flipped the team
                    // flag); its lobby takes the host's before the match.
                    Program.maxKills = 99;
                    // A second ScreenManager in the same game hosts the joiner's lobby; from here
                    // only game frames are pumped and both sides move forward through their
                    // screens.
                    ScreenManager joinerScreens = new ScreenManager(game);
                    game.Components.Add(joinerScreens);
                    joinerScreens.AddScreen(new LobbyScreen(joiner), null);

                    Until(() => hostScreens.GetScreens().OfType<NetworkGameScreen>().Any() &&
                                joinerScreens.GetScreens().OfType<NetworkGameScreen>().Any(), game.RunOneFrame);

                    // The joiner's max kills of 99 was overwritten with the host's 3.
                    Assert.Equal(3, Program.maxKills);
                    Assert.False(Program.isAttackingTeam);

                    // The same team for the same gamer on both sides, and the two on opposite teams.
                    bool[] hostTeams = host.AllGamers.OrderBy(g => g.Id).Select(g => ((NetworkPlayerProfile)g.Tag).isAttacking).ToArray();
                    bool[] joinerTeams = joiner.AllGamers.OrderBy(g => g.Id).Select(g => ((NetworkPlayerProfile)g.Tag).isAttacking).ToArray();
                    Assert.Equal(hostTeams, joinerTeams);
                    // Ordered by Id, the first gamer defends and the second attacks.
                    Assert.Equal(new[] { false, true }, hostTeams);

                    // The host ends the match: both match screens give way to the lobby.
                    host.EndGame();
                    Until(() => hostScreens.GetScreens().OfType<LobbyScreen>().Any() &&
                                joinerScreens.GetScreens().OfType<LobbyScreen>().Any(), game.RunOneFrame);
                }
            }
        }

        [Fact]
        public void DeathAndBarrelSentByOneGameModeLogicArriveInTheOther()
        {
            using (Game1 game = new Game1())
            using (NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink, 1, 8))
            {
                game.RunOneFrame();
                // No screens run in this test, so only the sessions are pumped while joining.
                using (NetworkSession joiner = Join(host.Update))
                {
                    Until(() => host.AllGamers.Count == 2 && joiner.AllGamers.Count == 2, () => { host.Update(); joiner.Update(); });

                    // The host defends, the joiner attacks.
                    foreach (NetworkSession session in new[] { host, joiner })
                        foreach (NetworkGamer gamer in session.AllGamers)
                            gamer.Tag = new NetworkPlayerProfile(game.Content, gamer.Id, gamer.Gamertag, !gamer.IsHost, game.GraphicsDevice);

                    SpriteBatch spriteBatch = new SpriteBatch(game.GraphicsDevice);
                    AudioManager audioManager = new AudioManager(game.Content, 1000, 0.9f);
                    // The total time is zero and every step counts as 16 ms.
                    GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                    GameModeLogic hostLogic = new AssaultModeLogic(host, game.Content, game.GraphicsDevice, spriteBatch);
                    GameModeLogic joinerLogic = new AssaultModeLogic(joiner, game.Content, game.GraphicsDevice, spriteBatch);
                    // The joiner's logic rolls for its own bullet, so the forced roll goes there.
                    joinerLogic.rndGenerator = new Deadly();
                    Camera hostCamera = hostLogic.SetUpNetworkGameCamera(game.GraphicsDevice);
                    Camera joinerCamera = joinerLogic.SetUpNetworkGameCamera(game.GraphicsDevice);
                    DynamicResourcesManager hostShots = new DynamicResourcesManager(game.Content, game.GraphicsDevice, host);
                    DynamicResourcesManager joinerShots = new DynamicResourcesManager(game.Content, game.GraphicsDevice, joiner);
                    TestMap hostMap = new TestMap(game, 2);
                    TestMap joinerMap = new TestMap(game, 2);

                    // Each side looks up its own copy of the other gamer by Id.
                    NetworkGamer joinerOnHost = host.FindGamerById(joiner.LocalGamers[0].Id);
                    NetworkGamer hostOnJoiner = joiner.FindGamerById(host.LocalGamers[0].Id);

                    // The joiner stands on the barrel on the host's map.
                    NetworkPlayerProfile runner = (NetworkPlayerProfile)joinerOnHost.Tag;
                    // Setting the rotation and updating the profile places the soldier's bounding
                    // spheres before their centres are read.
                    runner.rotation = Quaternion.Identity;
                    runner.UpdatePlayerProfile(gameTime, audioManager);
                    // Two barrels under him, both collected and both gone on the joiner's map.
                    foreach (TestMap map in new[] { hostMap, joinerMap })
                        for (int i = 0; i < 2; i++)
                            map.items[i] = new Barrel(runner.soldier.boundingSpheres[0].Center, Vector3.Zero, 1);

                    // The joiner's bullet is about to hit the host's soldier.
                    NetworkPlayerProfile victim = (NetworkPlayerProfile)hostOnJoiner.Tag;
                    victim.rotation = Quaternion.Identity;
                    victim.UpdatePlayerProfile(gameTime, audioManager);
                    Vector3 target = victim.soldier.boundingSpheres[1].Center;
                    List<Bullet> bullets = (List<Bullet>)typeof(DynamicResourcesManager).GetField("bullets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(joinerShots);
                    // The bullet starts 20 units behind the target on +Z and flies along +Z at
                    // 200.
                    bullets.Add(new Bullet(target - Vector3.UnitZ * 20, Vector3.UnitZ, 200f));

                    // Both logics update on every step. The wait ends only when the death has
                    // reached the host and the pickup has emptied the host's map. The joiner's
                    // camera must also count both barrels.
                    Until(() => hostCamera.isDead && hostMap.numberOfBarrels == 0 && joinerCamera.collectedBarrels == 2, () =>
                    {
                        hostLogic.UpdateGameMode(gameTime, hostCamera, hostShots, hostMap, audioManager);
                        joinerLogic.UpdateGameMode(gameTime, joinerCamera, joinerShots, joinerMap, audioManager);
                    });

                    // The host records the joiner as its killer, and the host's own profile shows
                    // the death.
                    Assert.Equal(joiner.LocalGamers[0].Id, hostCamera.killedByGamerId);
                    Assert.True(((NetworkPlayerProfile)host.LocalGamers[0].Tag).isDead);
                    Assert.Equal(1, joinerCamera.numberOfKills);
                    // Both barrels are also removed from the joiner's map, so its items and count
                    // match the host's.
                    Assert.Null(joinerMap.items[0]);
                    Assert.Null(joinerMap.items[1]);
                    Assert.Equal(0, joinerMap.numberOfBarrels);
                }
            }
        }

        [Fact]
        public void AssaultEndsOnTheLastBarrelOrTheClockAndCountsKillsByTeam()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                SpriteBatch spriteBatch = new SpriteBatch(game.GraphicsDevice);
                GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                TestMap map = new TestMap(game, 2);

                // No session is passed; this test only uses the end check and kill counting.
                AssaultModeLogic assault = new AssaultModeLogic(null, game.Content, game.GraphicsDevice, spriteBatch);
                // With time left and barrels left, the match goes on.
                assault.totalGameTime = 1000;
                assault.CheckIfGameHasEnded(gameTime, map);
                Assert.False(assault.hasGameEnded);

                // When the clock runs out with barrels left, the defenders win.
                assault.totalGameTime = 0;
                assault.CheckIfGameHasEnded(gameTime, map);
                Assert.True(assault.hasGameEnded);
                Assert.Equal("Defenders", assault.winningTeam);

                // Barrels win over the clock.
                map.numberOfBarrels = 0;
                assault.CheckIfGameHasEnded(gameTime, map);
                Assert.Equal("Attackers", assault.winningTeam);

                Camera camera = new Camera(game.Content, Vector3.Zero, Vector3.Forward, Vector3.Up, game.GraphicsDevice);
                camera.isAttacking = true;
                // The camera is on the attacking team: killing a defender adds one kill, and
                // killing a fellow attacker then takes it back to zero.
                assault.CalculateNumberOfKills(new PlayerProfile(game.Content, 1, "Enemy", false, game.GraphicsDevice), camera);
                Assert.Equal(1, camera.numberOfKills);
                assault.CalculateNumberOfKills(new PlayerProfile(game.Content, 2, "Mate", true, game.GraphicsDevice), camera);
                Assert.Equal(0, camera.numberOfKills);
            }
        }

        [Fact]
        public void DeathmatchEndsAtTheKillLimitWithTheLeaderAndCountsEveryKill()
        {
            // The kill limit is 3 for the checks below.
            Program.maxKills = 3;

            using (Game1 game = new Game1())
            using (NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, 2, 2))
            {
                game.RunOneFrame();
                // Every gamer gets a non-attacking profile, since deathmatch has no teams.
                foreach (NetworkGamer gamer in session.AllGamers)
                    gamer.Tag = new NetworkPlayerProfile(game.Content, gamer.Id, gamer.Gamertag, false, game.GraphicsDevice);
                NetworkPlayerProfile first = (NetworkPlayerProfile)session.AllGamers[0].Tag;
                NetworkPlayerProfile second = (NetworkPlayerProfile)session.AllGamers[1].Tag;
                GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

                DeathMatchModeLogic deathmatch = new DeathMatchModeLogic(session, game.Content, game.GraphicsDevice, new SpriteBatch(game.GraphicsDevice));
                deathmatch.latencyTime = 0;
                first.numberOfKills = 2;
                second.numberOfKills = 1;
                // No map is needed. With 2 and 1 kills the limit of 3 is not reached, but the
                // leader is still tracked.
                deathmatch.CheckIfGameHasEnded(gameTime, null);
                Assert.False(deathmatch.hasGameEnded);
                Assert.Equal(first.playerName, deathmatch.winningPlayer);

                // Reaching the limit ends the match and names the player with the most kills.
                second.numberOfKills = 3;
                deathmatch.CheckIfGameHasEnded(gameTime, null);
                Assert.True(deathmatch.hasGameEnded);
                Assert.Equal(second.playerName, deathmatch.winningPlayer);

                // No teams: a kill always counts.
                Camera camera = new Camera(game.Content, Vector3.Zero, Vector3.Forward, Vector3.Up, game.GraphicsDevice);
                deathmatch.CalculateNumberOfKills(first, camera);
                Assert.Equal(1, camera.numberOfKills);
            }
        }
    }
}
