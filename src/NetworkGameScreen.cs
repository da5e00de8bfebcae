/*
 * Runs a networked match. LoadContent builds the rule set and map chosen in Program, then the
 * camera, the dynamic resources and a spawn screen, all sharing one ContentManager and
 * NetworkSession. Each Update advances the map, dynamic resources, mode rules and audio in that
 * order, shows the spawn screen while the local player is dead, and hands over to the lobby once
 * the session leaves the Playing state. HandleInput feeds local gamers to the camera and to bullet
 * firing and opens the pause or end-game screen. Draw renders the world from the camera and fades
 * it for transitions and pause.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Primitives3D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Threading;
using Audio3D;
using System.Diagnostics;

namespace PelteLio
{
    public class NetworkGameScreen : GameScreen
    {
        public NetworkSession networkSession;
        /// <summary>
        /// This replaces the base check while a session exists: the screen then counts as active
        /// whenever it is not exiting, even when covered or unfocused, so a networked match keeps
        /// updating under the pause menu. With no session it defers to base.IsActive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (networkSession == null)
                    return base.IsActive;

                return !IsExiting;
            }
        }
        #region Fields
        #region Content
        public ContentManager content;
        #endregion
        #region Standard XNA Fields
        public float pauseAlpha;
        #endregion
        #region Fields for the current screen and draw mode
        Camera gameCamera;
        GameModeLogic gameModeLogic;
        #endregion
        #region Fields and properties for Levels/maps
        IMap currentMap;
        #endregion
        #region Fields for dynamic 3d models
        DynamicResourcesManager dynamicResourceManager;
        #endregion
        #region Other fields
        SpawnScreen mySpawnScreen;
        /// <summary>
        /// Tracks whether mySpawnScreen is currently added to the ScreenManager, so it is added and
        /// removed just once per death.
        /// </summary>
        bool showSpawnScreen = false;
        /// <summary>
        /// Each Update sets this, and HandlePlayerInput reads it because it receives no GameTime of
        /// its own.
        /// </summary>
        public GameTime storedGameTime;

        /// <summary>
        /// This is the minimum loading time in milliseconds; LoadContent sleeps away whatever part
        /// of it the actual loading did not use.
        /// </summary>
        int totalLoadTime = 10000;
        public AudioManager audioManager;
        #endregion

        #endregion
        
        #region Initialization / Constructor

        public NetworkGameScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            Stopwatch loadTimer = new Stopwatch();
            loadTimer.Start();

            // The manager is created only once; UnloadContent unloads everything loaded through
            // it.
            if (content == null) content = new ContentManager(ScreenManager.Game.Services, "Content");

            audioManager = new AudioManager(content, 1000.0f, 0.9f);

            /**LOADING LEVELS*/
            switch (Program.gameMode)
            {
                // Program.gameMode selects the rule set: 0 is assault and 1 is deathmatch.
                case 0:
                    gameModeLogic = new AssaultModeLogic(networkSession, content, ScreenManager.GraphicsDevice, ScreenManager.SpriteBatch);
                    break;

                case 1:
                    gameModeLogic = new DeathMatchModeLogic(networkSession, content, ScreenManager.GraphicsDevice, ScreenManager.SpriteBatch);
                    break;

                default:
                    break;
            }

            switch (Program.currentMap)
            {
                // Program.currentMap selects the level: 0 is Valley, 1 is Hills and 2 is Fortrest.
                case 0:
                    currentMap = new Valley(content, ScreenManager.GraphicsDevice);
                    break;

                case 1:
                    currentMap = new Hills(content, ScreenManager.GraphicsDevice);
                    break;

                case 2:
                    currentMap = new Fortrest(content, ScreenManager.GraphicsDevice);
                    break;
            }
            /**END: LOADING LEVELS*/

            /**SETTING UP GAME CAMERA IN POSSIBLE START POSITION*/
            gameCamera = gameModeLogic.SetUpNetworkGameCamera(ScreenManager.GraphicsDevice);
            /**END: SETTING UP GAME CAMERA IN POSSIBLE START POSITION*/

            /**LOADING DYNAMIC RESOURCES*/
            dynamicResourceManager = new DynamicResourcesManager(content, ScreenManager.GraphicsDevice, networkSession);
            /**END: LOADING DYNAMIC RESOURCES*/

            //Initiate/instantiate SpawnScreen
            mySpawnScreen = new SpawnScreen(networkSession, gameCamera);

            loadTimer.Stop();
            // For example, loading that took 3200 ms leaves 6800 ms to sleep; loading that took
            // over 10000 ms gives a negative value and no sleep.
            int remainingTimeToSleep = totalLoadTime - (int)loadTimer.ElapsedMilliseconds;
            if (remainingTimeToSleep > 0) Thread.Sleep(remainingTimeToSleep);

            audioManager.Play3DSound("summer", true, gameModeLogic);
            // Without this reset, the first Update after the blocking load and sleep would see the
            // whole wait as one elapsed frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            audioManager.Dispose(true); //For freeing up all resources
            content.Unload();  
        }
        #endregion

        #region Update for the updating of the DynObjLists
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            // Passing false for coveredByOtherScreen keeps the base treating this screen as
            // uncovered; the real value is still used just below for pauseAlpha.
            base.Update(gameTime, otherScreenHasFocus, false);

            storedGameTime = gameTime;

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // This uses the IsActive defined above, so with a session the world, bullets and rules
            // keep running while the pause menu is open.
            if (IsActive)
            {
                currentMap.Update(gameTime);
                dynamicResourceManager.Update(gameTime, currentMap);
                gameModeLogic.UpdateGameMode(gameTime, gameCamera, dynamicResourceManager, currentMap, audioManager);
                audioManager.Update(gameTime);
                ////////////////////////////////
                // SpawnScreen things
                if (gameCamera.isDead && !gameModeLogic.hasGameEnded)
                {
                    // This runs once per death: it resolves the killer's gamertag and pushes the
                    // spawn screen on top of this one.
                    if (!showSpawnScreen)
                    {
                        try
                        {
                            mySpawnScreen.killedByName = networkSession.FindGamerById(gameCamera.killedByGamerId).Gamertag;
                        }
                        catch (Exception)
                        {
                            // Any exception from the lookup or from reading the gamertag leaves
                            // the spawn screen showing Unknown.
                            mySpawnScreen.killedByName = "Unknown";
                        }

                        this.ScreenManager.AddScreen(mySpawnScreen, null);
                        showSpawnScreen = true;
                    }

                    // The spawn screen is driven from here each frame while the player stays dead.
                    mySpawnScreen.Update(gameTime);

                }

                if (showSpawnScreen)
                {
                    if (!gameCamera.isDead)
                    {
                        // On respawn, the mode logic restores play from the spawn screen before
                        // the screen is removed.
                        gameModeLogic.GetBackToGame(mySpawnScreen);
                        this.ScreenManager.RemoveScreen(mySpawnScreen);
                        showSpawnScreen = false;
                    }
                    else if (gameModeLogic.hasGameEnded)
                    {
                        // If the match ends while the player is dead, the spawn screen is dropped
                        // without respawning. This lets HandlePlayerInput show the end-game
                        // screen, which it skips while showSpawnScreen is true.
                        this.ScreenManager.RemoveScreen(mySpawnScreen);
                        showSpawnScreen = false;
                    }
                }

                // Once the host has ended the match (the session is back in its lobby) or the
                // session has ended, the lobby takes over; it leaves an ended session for the main
                // menu. The !IsExiting check stops the lobby load from being started again once
                // this screen is leaving.
                if (networkSession != null && !IsExiting)
                {
                    if (networkSession.SessionState != NetworkSessionState.Playing)
                    {
                        LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LobbyScreen(networkSession));
                    }
                }
            }
        }
        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Loop as long as there are players we can poll.
            if (ControllingPlayer.HasValue)
            {
                // A screen bound to one player polls only that player.
                HandlePlayerInput(input, ControllingPlayer.Value);
            }
            else if (networkSession != null)
            {
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                {
                    // Polling stops at the first gamer whose input opened a pause or end-game
                    // screen, so later local gamers are not polled this frame.
                    if (!HandlePlayerInput(input, localGamer.SignedInGamer.PlayerIndex))
                        break;
                }
            }
        }

        public bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            KeyboardState playerKeyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState playerGamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // This is true when the pad is disconnected now although InputState recorded it as
            // connected earlier; it opens the pause menu just as a pause press does.
            bool gamePadDisconnected = !playerGamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            // Movement and firing are applied before the pause check, so the input of the frame
            // that opens the pause menu still takes effect.
            gameCamera.PlayerInput(storedGameTime, currentMap, playerIndex);
            this.dynamicResourceManager.FireBullets(storedGameTime, gameCamera.cameraPosition,
                                                    gameCamera.cameraDirection, gameCamera.cameraLookUpDown,
                                                    gameCamera.isDead, gameModeLogic.hasGameEnded, playerIndex);

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession), playerIndex);

                // Returning false tells HandleInput to stop polling other local gamers.
                return false;
            }
            else if (gameModeLogic.hasGameEnded && !showSpawnScreen)
            {
                // This is reached only after the match has ended and no spawn screen is showing;
                // returning false again stops the polling loop.
                gameModeLogic.AddEndGameScreen(this.ScreenManager);
                return false;
            }
            else
                return true;
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            // Colour is cleared to black, depth to 1 and stencil to 1 before the frame is drawn.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target |
                                               ClearOptions.DepthBuffer, Color.Black, 1, 1);

            //Draw the map
            currentMap.Draw(gameTime, gameCamera.view, gameCamera.projection, gameCamera.viewProj, gameCamera.cameraPosition);

            // The first-person weapon is hidden while the player is dead.
            if (!gameCamera.isDead) gameCamera.DrawPlayerWeapon();

            gameModeLogic.DrawGameMode(gameTime, gameCamera, audioManager, ScreenManager.GraphicsDevice.Viewport, currentMap);

            //Draw the enemy:
            dynamicResourceManager.Draw(gameTime, gameCamera.view, gameCamera.projection);

            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // For example, fully transitioned in (TransitionAlpha 1) and fully paused
                // (pauseAlpha 1) gives Lerp(0, 1, 0.5) = 0.5, half darkness; mid-transition with
                // TransitionAlpha 0.4 and no pause gives 0.6.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
        #endregion
    }
}
