/*
 * Runs a local split-screen match for the ready local gamers of a network session, giving each one
 * its own viewport, camera, shots, blood effects and HUD. The constructor counts the ready gamers.
 * LoadContent uses that count to split the screen, builds the chosen map, and stores a
 * LocalPlayerProfile in each ready gamer's Tag, which Update, HandleInput and Draw later read back
 * with a cast. Update advances the map, the clock, the win checks, respawns and the 3D audio
 * listener. HandleInput moves each player, fires shots and resolves hits against every other local
 * player, and Draw renders the scene and HUD once per viewport. The screen itself also acts as the
 * 3D audio emitter for its ambient and hit sounds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    /// <summary>
    /// Split-screen match: one viewport, camera and HUD per ready local player of the session.
    /// </summary>
    public class SplitScreenGame : GameScreen, Audio3D.IAudioEmitter
    {
        /// <summary>
        /// Screen rectangles in the order they are handed to ready gamers, so the first ready gamer
        /// gets index 0, the second index 1, and so on. They are filled once in LoadContent.
        /// </summary>
        List<Viewport> viewPorts = new List<Viewport>(4);
        NetworkSession networkSession;
        
        ContentManager content;
        SpriteFont gameFont;

        /// <summary>
        /// Fade amount from 0 to 1 that rises while another screen covers this one and falls
        /// otherwise; Draw uses it to darken every viewport.
        /// </summary>
        float pauseAlpha;
        
        /// <summary>
        /// The GameTime from the latest Update. HandleInput and the respawn logic read it because
        /// HandleInput itself receives no time.
        /// </summary>
        GameTime storedGameTime;
        Camera defaultCamera;
        /// <summary>
        /// The full back-buffer viewport taken at load. Every per-player pass switches to its own
        /// viewport and must switch back to this one, so that full-screen drawing and screens added
        /// later see the whole screen.
        /// </summary>
        Viewport originalViewport;

        Texture2D crosshairTexture;
        Texture2D redPoint;
        Texture2D redBackground;
        Texture2D zoomCrosshair;
        Texture2D alertSign;
        IMap currentMap;

        /// <summary>
        /// Remaining match time in milliseconds. The constructor replaces this default with
        /// Program.totalGameTimeMilliseconds, and Update counts it down.
        /// </summary>
        int totalGameTime = 300000;
        /// <summary>
        /// Kill target for deathmatch. The constructor replaces this default with Program.maxKills.
        /// </summary>
        int totalNumberOfKills = 15;

        /// <summary>
        /// Milliseconds between the red wounded flashes. blinkCountdown is a single field shared by
        /// every viewport that draws the flash.
        /// </summary>
        int blinkDelay = 1000;
        int blinkCountdown = 0;

        bool hasGameEnded = false;
        string winningTeam;
        /// <summary>
        /// Name of the current deathmatch leader. It changes only when a player's kill count goes
        /// strictly above maxKills, so a tie keeps the earlier leader.
        /// </summary>
        string winningPlayer = "All players";
        int maxKills = 0;

        /// <summary>
        /// Ready gamers counted at construction. LoadContent picks the viewport layout from it and
        /// has layouts for 1 to 4.
        /// </summary>
        byte numberOfReadyGamers;

        /// <summary>
        /// Decides in HandlePlayerInput whether a hit kills or only wounds.
        /// </summary>
        Random rndGenerator = new Random();

        public Audio3D.AudioManager audioManager;

        #region IAudioEmitter Members
        /// <summary>
        /// Emitter state that the audio manager reads when this screen is passed as the emitter of
        /// a sound. Update sets it from the host's camera, and HandlePlayerInput moves it to a
        /// victim's position just before a hit sound.
        /// </summary>
        public bool IsActive { get { return base.IsActive; } }
        Vector3 position;
        public Vector3 Position { get { return position; } set { position = value; } }
        Vector3 forward;
        public Vector3 Forward { get { return forward; } set { forward = value; } }
        Vector3 up;
        public Vector3 Up { get { return up; } set { up = value; } }
        Vector3 velocity;
        public Vector3 Velocity { get { return velocity; } protected set { velocity = value; } }
        #endregion

        /// <summary>
        /// Only stores the session and reads match settings here; content and viewports wait for
        /// LoadContent, which relies on numberOfReadyGamers already being counted.
        /// </summary>
        public SplitScreenGame(NetworkSession networkSession)
        {
            this.networkSession = networkSession;
            
            // Takes the match length and kill target from the global program settings, so they
            // override the field defaults.
            totalGameTime = Program.totalGameTimeMilliseconds;
            totalNumberOfKills = Program.maxKills;

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.IsReady)
                {
                    numberOfReadyGamers++;
                }
            }

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5); 
        }
        /// <summary>
        /// Loads assets, builds the viewport layout, the map and one profile per ready gamer, then
        /// starts the looping ambient sound. Profiles must exist before Update, HandleInput or Draw
        /// run, because those methods cast gamer.Tag without checking for null.
        /// </summary>
        public override void LoadContent()
        {
            // Reuses an existing ContentManager, so calling LoadContent again does not create a
            // second one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            
            originalViewport = ScreenManager.GraphicsDevice.Viewport;
            gameFont = content.Load<SpriteFont>("Fonts/gamefont");

            crosshairTexture = content.Load<Texture2D>("Textures/crosshair");
            redPoint = content.Load<Texture2D>("Textures/red-arrow");
            redBackground = content.Load<Texture2D>("Textures/redbackground");
            zoomCrosshair = content.Load<Texture2D>("Textures/zoomCrosshair");
            alertSign = content.Load<Texture2D>("Textures/alert");

            // The audio manager is created before any profile because UpdatePlayerProfile and
            // CollisionCheckItemSplitScreen receive it every frame.
            audioManager = new Audio3D.AudioManager(content, 1500.0f, 0.5f);

            // Splits the full viewport by the ready count. For a 1280x720 screen: 2 players get
            // two 640x720 halves; 3 players get two 640x360 quarters on top and one 1280x360 strip
            // below; 4 players get four 640x360 quarters.
            switch (numberOfReadyGamers)
            {
                case 1:
                    viewPorts.Add(originalViewport);
                    break;

                case 2:
                    viewPorts.Add(new Viewport(0, 0, originalViewport.Width / 2, originalViewport.Height));
                    viewPorts.Add(new Viewport(originalViewport.Width / 2, 0, originalViewport.Width / 2, originalViewport.Height));
                    break;

                case 3:
                    viewPorts.Add(new Viewport(0, 0, originalViewport.Width / 2, originalViewport.Height / 2));
                    viewPorts.Add(new Viewport(originalViewport.Width / 2, 0, originalViewport.Width / 2, originalViewport.Height / 2));
                    viewPorts.Add(new Viewport(0, originalViewport.Height / 2, originalViewport.Width, originalViewport.Height / 2));
                    break;

                case 4:
                    viewPorts.Add(new Viewport(0, 0, originalViewport.Width / 2, originalViewport.Height / 2));
                    viewPorts.Add(new Viewport(originalViewport.Width / 2, 0, originalViewport.Width / 2, originalViewport.Height / 2));
                    viewPorts.Add(new Viewport(0, originalViewport.Height / 2, originalViewport.Width / 2, originalViewport.Height / 2));
                    viewPorts.Add(new Viewport(originalViewport.Width / 2, originalViewport.Height / 2, originalViewport.Width / 2, originalViewport.Height / 2));
                    break;
            }

            // A placeholder camera at the origin facing -Z that is passed into every
            // LocalPlayerProfile before that profile's own camera replaces it below.
            defaultCamera = new Camera(content, new Vector3(0, 0, 0), new Vector3(0, 0, -1), new Vector3(0, 1, 0), ScreenManager.GraphicsDevice);

            // Program.currentMap selects the map: 0 Valley, 1 Hills, 2 Fortrest.
            switch (Program.currentMap)
            {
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

            // Teams alternate across ready gamers, starting from the opposite of
            // Program.isAttackingTeam. With false, the first ready gamer attacks, the second
            // defends and the third attacks again.
            bool isAttacking = Program.isAttackingTeam;

            byte viewportIndex = 0;
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.IsReady)
                {
                    if(!isAttacking) isAttacking = true;
                    else isAttacking = false; 

                    gamer.Tag = new LocalPlayerProfile(content, gamer.Id, gamer.Gamertag, isAttacking, ScreenManager.GraphicsDevice, defaultCamera, originalViewport);
                    LocalPlayerProfile gamerProfile = gamer.Tag as LocalPlayerProfile;

                    // Program.gameMode 0 is the assault mode with barrels and 1 is deathmatch; any
                    // other value leaves the start at the origin.
                    Vector3 startPosition = new Vector3(0, 0, 0);
                    if (Program.gameMode == 0)
                        startPosition = gamerProfile.getAssaultStartPosition();
                    else if (Program.gameMode == 1)
                        startPosition = gamerProfile.getDeathMatchStartPosition();

                    // Attackers face +Z and have their model turned 180 degrees about Y to match;
                    // defenders face -Z with the model unrotated. The respawn code in Update
                    // repeats the same choice.
                    if (gamerProfile.isAttacking)
                    {
                        gamerProfile.playerCamera = new Camera(content, startPosition, new Vector3(0, 0, 1), new Vector3(0, 1, 0), ScreenManager.GraphicsDevice);
                        gamerProfile.playerCamera.playerModel.rotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(180));
                    }
                    else
                    {
                        gamerProfile.playerCamera = new Camera(content, startPosition, new Vector3(0, 0, -1), new Vector3(0, 1, 0), ScreenManager.GraphicsDevice);
                    }

                    gamerProfile.playerShots = new DynamicResourcesManager(content, ScreenManager.GraphicsDevice, networkSession);
                    // Hands out viewports in the same order the ready gamers are visited, so the
                    // viewport index follows the ready order and not the gamer's controller index.
                    gamerProfile.playerViewPort = viewPorts[viewportIndex++];
                    gamerProfile.bloodEffects = new BloodParticles(content, ScreenManager.GraphicsDevice);
                }
            }

            // Flips the global starting side, so the next match loaded alternates teams the other
            // way round.
            if (!Program.isAttackingTeam)
                Program.isAttackingTeam = true;
            else
                Program.isAttackingTeam = false;

            // Starts the looping ambient sound with this screen as its emitter, so it follows
            // whatever Position Update and HandlePlayerInput set.
            audioManager.Play3DSound("summer", true, this);

            // Resets the game's elapsed time so that the long load is not counted as one very slow
            // frame in the next Update.
            ScreenManager.Game.ResetElapsedTime();
        }
        /// <summary>
        /// Stops audio, restores the full-screen viewport that a per-player pass may have left set,
        /// then releases all content loaded through this screen's ContentManager.
        /// </summary>
        public override void UnloadContent()
        {
            audioManager.Dispose(true);
            ScreenManager.GraphicsDevice.Viewport = originalViewport;
            content.Unload();            
        }
        /// <summary>
        /// Runs the match logic once per frame while the screen is active. Even when inactive, it
        /// still ramps the pause fade and watches for the session returning to the lobby.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base call is always told the screen is not covered; the covered flag is used
            // only for pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);
            storedGameTime = gameTime;
            
            // Steps of 1/32 per update, so a full fade in or out takes 32 updates.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            if (IsActive)
            {
                currentMap.Update(gameTime);
                audioManager.Update(gameTime);

                // The clock runs until it drops to -1 or below, then stops. It can end slightly
                // negative because whole frames are subtracted. Each frame takes off the whole
                // milliseconds the game clock passed, so the fractions of a frame are not lost.
                if (totalGameTime > -1) 
                {  
                    // Example: if the clock read 1000.4 ms last frame and reads 1017.1 ms now, the
                    // frame subtracts 1017 - 1000 = 17 ms.
                    totalGameTime -= (int)gameTime.TotalGameTime.TotalMilliseconds -
                                     (int)(gameTime.TotalGameTime - gameTime.ElapsedGameTime).TotalMilliseconds;
                }

                // Assault ends when every barrel is gone, which the attackers win, or when time
                // runs out, which the defenders win; the barrel check is tested first, so an empty
                // map at time-out still counts for the attackers.
                if (Program.gameMode == 0) 
                {
                    if (currentMap.numberOfBarrels == 0 || totalGameTime <= 0)
                    {
                        hasGameEnded = true;
                        if(currentMap.numberOfBarrels == 0)
                            winningTeam = "Attackers";
                        else
                            winningTeam = "Defenders";
                    }

                }
                else if (Program.gameMode == 1)
                {
                    // Deathmatch ends when the leading kill count reaches the target or the clock
                    // runs out. The winner is tracked separately through winningPlayer and
                    // maxKills.
                    if (maxKills >= totalNumberOfKills || totalGameTime <= 0)
                    {
                        hasGameEnded = true;
                    }
                }

                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer.IsReady)
                    {
                        LocalPlayerProfile curPlayer = gamer.Tag as LocalPlayerProfile;

                        // Only the host gamer's camera positions the audio listener and this
                        // emitter, so 3D sound in split-screen is heard from the host's point of
                        // view.
                        if (gamer.IsHost)
                        {
                            audioManager.listener.Position = curPlayer.playerCamera.cameraPosition;
                            audioManager.listener.Forward = curPlayer.playerCamera.cameraDirection;
                            audioManager.listener.Up = Vector3.Up;
                            audioManager.listener.Velocity = curPlayer.playerCamera.cameraDirection * curPlayer.playerCamera.cameraSpeed;

                            Position = curPlayer.playerCamera.cameraPosition;
                            Forward = curPlayer.playerCamera.cameraDirection;
                            Up = Vector3.Up;
                            Velocity = Vector3.Zero;
                        }

                        // Once the game has ended, players stop moving and stop picking up items,
                        // but dead players can still respawn below.
                        if (!hasGameEnded)
                        {
                            curPlayer.UpdatePlayerProfile(gameTime, audioManager);
                            currentMap.CollisionCheckItemSplitScreen(curPlayer, audioManager);
                        }
                        if (curPlayer.isDead)
                        {
                            // UpdateSpawnTime may clear isDead. The check right after it detects
                            // that moment and resets the player's position, pitch and facing once,
                            // on the frame of the respawn.
                            curPlayer.UpdateSpawnTime(storedGameTime);

                            if (!curPlayer.isDead)
                            {
                                if (Program.gameMode == 0)
                                {
                                    curPlayer.playerCamera.cameraPosition = curPlayer.getAssaultStartPosition();
                                }
                                else if (Program.gameMode == 1)
                                {
                                    curPlayer.playerCamera.cameraPosition = curPlayer.getDeathMatchStartPosition();
                                }

                                // Clears the vertical look offset so the respawned player looks
                                // straight ahead.
                                curPlayer.playerCamera.cameraLookUpDown = new Vector3(0, 0, 0);

                                if (curPlayer.isAttacking)
                                {
                                    curPlayer.playerCamera.cameraDirection = new Vector3(0, 0, 1);
                                    curPlayer.playerCamera.playerModel.rotationMatrix = Matrix.Identity * Matrix.CreateRotationY(MathHelper.ToRadians(180));
                                }
                                else
                                {
                                    curPlayer.playerCamera.cameraDirection = new Vector3(0, 0, -1);
                                    curPlayer.playerCamera.playerModel.rotationMatrix = Matrix.Identity;
                                }
                            }
                        }

                        // The leader is recomputed every frame from each profile's kill count, in
                        // the order gamers are visited.
                        if (Program.gameMode == 1)
                        {
                            if (curPlayer.numberOfKills > maxKills)
                            {
                                maxKills = curPlayer.numberOfKills;
                                winningPlayer = curPlayer.playerName;
                            }
                        }
                    }
                }
            }

            // IsExiting keeps a screen that is already leaving from loading the lobby again on
            // later frames.
            if (networkSession != null && !IsExiting)
            {
                // Has the session gone back to the lobby?
                if (networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new SplitScreenLobby(networkSession));
                }
            }
        }
        /// <summary>
        /// Handles each ready gamer in turn, and stops after the first player whose handling opens
        /// a pause or end screen, so later players' input is skipped for that frame.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.IsReady)
                {
                    if (!HandlePlayerInput(input, gamer.SignedInGamer.PlayerIndex, gamer))
                        break;
                }
            }
        }
        /// <summary>
        /// Moves and fires for one player, then checks that player's bullets against every other
        /// ready local player. It returns false when it has pushed a pause or end screen. The
        /// player's own viewport is active while this runs and is restored to the full viewport
        /// before any screen is added.
        /// </summary>
        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, LocalNetworkGamer gamer)
        {
            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            LocalPlayerProfile gamerProfile = gamer.Tag as LocalPlayerProfile;

            // True only on the frame after a previously connected pad goes missing; that case
            // opens the pause menu like a pause press.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            ScreenManager.GraphicsDevice.Viewport = gamerProfile.playerViewPort;

            if (!gamerProfile.isDead)
            {
                // A dead player neither moves nor fires, but bullets already in flight are still
                // updated just below.
                gamerProfile.playerCamera.PlayerInput(storedGameTime, currentMap, playerIndex);
                gamerProfile.playerShots.FireBullets(storedGameTime, gamerProfile.playerCamera.cameraPosition, gamerProfile.playerCamera.cameraDirection, gamerProfile.playerCamera.cameraLookUpDown, gamerProfile.isDead, hasGameEnded, playerIndex);
                gamerProfile.isShooting = gamerProfile.playerShots.isShooting;
            }

            gamerProfile.playerShots.Update(storedGameTime, currentMap);

            foreach (LocalNetworkGamer gamer2 in networkSession.LocalGamers)
            {
                if (gamer2.IsReady)
                {
                    // Bullets are tested only against other players; a player's own shots never
                    // hit the player who fired them.
                    if (!(gamer.Id == gamer2.Id))
                    {
                        LocalPlayerProfile gamer2Profile = gamer2.Tag as LocalPlayerProfile;
                        bool checkCollision = gamerProfile.playerShots.BulletCollisionOnClient(gamer, gamer2Profile, currentMap);

                        if (checkCollision)
                        {
                            // Each bullet hit has an even chance to kill or to only wound the
                            // target.
                            double rndValue = rndGenerator.NextDouble();
                            if (rndValue < 0.5)
                            {
                                gamer2Profile.isDead = true;
                                gamer2Profile.killedByGamerTag = gamer.Gamertag;
                                // Starts the shooter's blood effect timer and bursts 80 particles
                                // at the victim's second bounding sphere, which Draw shows in the
                                // shooter's viewport.
                                gamerProfile.bloodEffectCounter = gamerProfile.bloodEffectTime;
                                gamerProfile.bloodEffectStartPosition = gamer2Profile.soldier.boundingSpheres[1].Center;
                                gamerProfile.bloodEffects.AddParticles(80, gamerProfile.bloodEffectStartPosition);

                                // Moves this emitter onto the victim so that the choke sound plays
                                // from the victim's position.
                                Position = gamer2Profile.playerCamera.cameraPosition;
                                Forward = gamer2Profile.playerCamera.cameraDirection;
                                Up = Vector3.Up;
                                Velocity = Vector3.Zero;

                                audioManager.Play3DSound("choke", false, this);

                                // In assault mode, killing an opponent adds a kill and killing a
                                // teammate takes one away, so the count can go negative;
                                // deathmatch always adds one.
                                if (Program.gameMode == 0)
                                {
                                    if (gamer2Profile.isAttacking != gamerProfile.isAttacking)
                                        gamerProfile.numberOfKills += 1;
                                    else
                                        gamerProfile.numberOfKills -= 1;
                                }
                                else if (Program.gameMode == 1)
                                    gamerProfile.numberOfKills += 1;
                            }
                            else
                            {
                                gamer2Profile.isWounded = true;
                            }
                        }
                    }
                }
            }

            // Restores the full viewport before a pause or end screen is added.
            ScreenManager.GraphicsDevice.Viewport = originalViewport;

            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession), playerIndex);
                return false;
            }
            else if (hasGameEnded)
            {
                ScreenManager.AddScreen(new EndSplitScreenGame(networkSession, winningTeam, originalViewport), null);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears the whole screen once, then for each ready gamer draws into that gamer's
        /// viewport: world, own weapon, other players, vegetation, shot effects, blood, bullets,
        /// then the HUD or the death message, and finally the fade. It restores the full viewport
        /// after each pass.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Viewport = originalViewport;
            // Clears colour and depth for the whole back buffer, since each viewport pass below
            // only draws and never clears.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 1);
                                  
                // Check which gamers are ready.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer.IsReady)
                    {
                        LocalPlayerProfile gamerProfile = gamer.Tag as LocalPlayerProfile;

                        // Every draw below uses this player's camera matrices and this viewport.
                        ScreenManager.GraphicsDevice.Viewport = gamerProfile.playerViewPort;

                        currentMap.Draw(gameTime, gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection, gamerProfile.playerCamera.viewProj, gamerProfile.playerCamera.cameraPosition);

                        // The player's own weapon model is shown only while alive.
                        if(!gamerProfile.isDead)
                            gamerProfile.playerCamera.DrawPlayerWeapon();


                        // Other players and their shot effects are drawn only while this player is
                        // alive and the match is running, and never the viewer themself.
                        if (!hasGameEnded)
                        {
                            foreach (LocalNetworkGamer gamer2 in networkSession.LocalGamers)
                            {
                                if (gamer2.IsReady)
                                {

                                    LocalPlayerProfile gamer2Profile = gamer2.Tag as LocalPlayerProfile;

                                    if (!gamerProfile.isDead)
                                    {
                                        // Ritar ut alla motståndare.
                                        if (!(gamerProfile.playerId == gamer2Profile.playerId))
                                        {
                                            gamer2Profile.DrawPlayerProfile(gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection);
                                        }
                                    }
                                }
                            }
                        }

                        // Grass and trees are drawn after the players.
                        currentMap.DrawGrass(gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection, gameTime);
                        currentMap.DrawTrees(gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection, gamerProfile.playerCamera.cameraPosition);


                        if (!hasGameEnded)
                        {
                            foreach (LocalNetworkGamer gamer2 in networkSession.LocalGamers)
                            {
                                if (gamer2.IsReady)
                                {
                                    LocalPlayerProfile gamer2Profile = gamer2.Tag as LocalPlayerProfile;

                                    if (!gamerProfile.isDead)
                                    {
                                        if (!(gamerProfile.playerId == gamer2Profile.playerId))
                                        {
                                            gamer2Profile.DrawShotEffect(gameTime, gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection);
                                        }
                                    }
                                }
                            }
                        }

                        // Blood is drawn while the counter is zero or above. The counter loses the
                        // frame's milliseconds each draw, so it runs for about bloodEffectTime
                        // milliseconds after a kill.
                        if (!(gamerProfile.bloodEffectCounter < 0))
                        {
                            gamerProfile.bloodEffects.DrawBloodEffect(gameTime, gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection);
                            gamerProfile.bloodEffectCounter -= gameTime.ElapsedGameTime.Milliseconds;
                        }

                        // Draw the dynamicResources.
                        gamerProfile.playerShots.Draw(gameTime, gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection);


                        #region Draw Dynamic Text - GAMERTAG, minimap, killcount
                        SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                        Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                        string titleText = "Deathmatch";
                        // Deathmatch progress shown as leader kills over the target, for example
                        // "7/15 kills".
                        string winningTag = maxKills.ToString() + "/" + totalNumberOfKills + " kills";
                        string playerKills = "Kills: " + gamerProfile.numberOfKills.ToString();
                        string factionText = "Attacking team";

                        if (!gamerProfile.isAttacking)
                            factionText = "Defending team";

                        // Assault kill count with the collected barrels in brackets, for example
                        // "Kills: 3 (1)".
                        string killsCounter = "Kills: " + gamerProfile.numberOfKills.ToString() + " (" + gamerProfile.collectedBarrels.ToString() + ")";
                        string barrelText = currentMap.numberOfBarrels + " barrels left";
                        float fontSize = 0.5f;

                        Color textColor = new Color(255, 255, 255, 255);

                        // Pixel inset used both for the right-aligned HUD text and for the
                        // minimap's top-left corner.
                        short margin = 140;
                        // Attackers' HUD text is drawn black in assault mode; every other case
                        // uses white.
                        if (gamerProfile.isAttacking && Program.gameMode == 0)
                            textColor = new Color(0, 0, 0, 255);

                        // Set time text
                        int minutes = totalGameTime / 60000;
                        // Splits the remaining milliseconds into minutes and zero-padded seconds.
                        // Example: 125500 gives 2 minutes and (125500 - 120000) / 1000 = 5, shown
                        // as "2:05".
                        string time = minutes + ":" + string.Format("{0:00}", (totalGameTime - (minutes * 60000)) / 1000);

                        if (!gamerProfile.isDead && !hasGameEnded)
                        {
                            spriteBatch.Begin();

                            // Draw the sprite.
                            spriteBatch.Draw(crosshairTexture, new Vector2(viewport.Width / 2 - crosshairTexture.Width / 2, viewport.Height / 2 - crosshairTexture.Height / 2), Color.White);

                            if (gamerProfile.playerCamera.isZooming)
                            {
                                spriteBatch.Draw(zoomCrosshair, new Vector2(viewport.Width / 2 - zoomCrosshair.Width / 2, viewport.Height / 2 - zoomCrosshair.Height / 2), Color.White);
                            }

                            if (Program.gameMode == 0)
                            {
                                // Each line is right-aligned by subtracting its scaled width and
                                // the margin. Example: in a 640-wide viewport, a 200-pixel string
                                // at scale 0.5 starts at 640 - 100 - 140 = 400, and the lines
                                // stack 20 pixels apart from y = 140.
                                spriteBatch.DrawString(gameFont, factionText, new Vector2(viewport.Width - gameFont.MeasureString(factionText).X * fontSize - margin, margin), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                                spriteBatch.DrawString(gameFont, killsCounter, new Vector2(viewport.Width - gameFont.MeasureString(killsCounter).X * fontSize - margin, margin + 20), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                                spriteBatch.DrawString(gameFont, barrelText, new Vector2(viewport.Width - gameFont.MeasureString(barrelText).X * fontSize - margin, margin + 40), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                            }
                            else if (Program.gameMode == 1)
                            {
                                spriteBatch.DrawString(gameFont, titleText, new Vector2(viewport.Width - gameFont.MeasureString(titleText).X * fontSize - margin, margin), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                                spriteBatch.DrawString(gameFont, playerKills, new Vector2(viewport.Width - gameFont.MeasureString(playerKills).X * fontSize - margin, margin + 20), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                                spriteBatch.DrawString(gameFont, winningTag, new Vector2(viewport.Width - gameFont.MeasureString(winningTag).X * fontSize - margin, margin + 40), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                            }
                            spriteBatch.DrawString(gameFont, time, new Vector2(viewport.Width - gameFont.MeasureString(time).X * fontSize - margin, margin + 60), textColor, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
                            
                            // draw minimap
                            spriteBatch.Draw(currentMap.minimap, new Vector2(margin), null, new Color(70, 70, 70, 10), 0, new Vector2(0.0f, 0.0f), 0.6f, SpriteEffects.None, 0);

                            // draw player on minimap
                            int xPosMinimap = (int)(gamerProfile.playerCamera.cameraPosition.X / 166.66666f);
                            // World X and Z are scaled down to minimap pixels. Example: X = 500
                            // gives 3, drawn at 140 + 3 + 38.4 = 181.4 across.
                            int zPosMinimap = (int)(gamerProfile.playerCamera.cameraPosition.Z / 166.66666f);
                            double timer = gameTime.TotalGameTime.TotalSeconds;
                            // pulsate swings between 0 and 2 about once a second. The marker then
                            // pulses between 0.2 and 0.8 scale, and the alert icon between 0.05
                            // and 0.15.
                            float pulsate = (float)Math.Sin(timer * 6) + 1;
                            float originalSizeRedPoint = .2f + pulsate * .3f;
                            float originalSizeAlertIcon = .05f + pulsate * .05f;
                            // Works out the heading on the minimap. The dot with -Z gives the
                            // cosine of the turn away from -Z, and the cross product's sign
                            // against -Z picks the side. Example: facing +X gives cos 0, so an
                            // angle of pi/2; the cross product is +Z, whose dot with -Z is -1, so
                            // the angle becomes -pi/2, and the sprite is rotated by +pi/2.
                            Vector3 cross = Vector3.Cross(gamerProfile.playerCamera.cameraDirection, Vector3.Up);
                            float angle = Vector3.Dot(new Vector3(0, 0, -1), gamerProfile.playerCamera.cameraDirection);
                            float rotationSine = Vector3.Dot(new Vector3(0, 0, -1), cross);
                            // Clamping keeps Acos inside its domain when rounding pushes the dot
                            // product just past 1 or -1.
                            angle = MathHelper.Clamp(angle, -1, 1);
                            float angleAsRadian = (float)Math.Acos(angle);
                            if (rotationSine < 0)
                                angleAsRadian *= -1;

                            if (Program.gameMode == 0)
                            {
                                // Empty slots in the map's item array are skipped; each remaining
                                // item shows an alert icon at its first bounding sphere, scaled
                                // and rotated like the player marker.
                                for (int i = 0; i < currentMap.items.Length; i++)
                                {
                                    if (currentMap.items[i] != null)
                                    {
                                        int barrelX = (int)(currentMap.items[i].boundingSpheres[0].Center.X / 166.66666f);
                                        int barrelZ = (int)(currentMap.items[i].boundingSpheres[0].Center.Z / 166.66666f);

                                        spriteBatch.Draw(alertSign, new Vector2(margin + barrelX + 38.4f, margin + barrelZ + 38.4f), null, Color.White, -angleAsRadian, new Vector2(8.0f, 8.0f), originalSizeAlertIcon, SpriteEffects.None, 0);
                                    }
                                }
                            }

                            spriteBatch.Draw(redPoint, new Vector2(margin + xPosMinimap + 38.4f, margin + zPosMinimap + 38.4f), null, Color.White, -angleAsRadian, new Vector2(8.0f, 8.0f), originalSizeRedPoint, SpriteEffects.None, 0);
                            // While wounded, the red overlay is drawn on one frame and then held
                            // off for blinkDelay milliseconds. The countdown is a single shared
                            // field, so every wounded player's viewport takes its frame time from
                            // it.
                            if (gamerProfile.isWounded && !gamerProfile.isDead)
                            {
                                if (blinkCountdown <= 0)
                                {
                                    spriteBatch.Draw(redBackground, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), new Color(255, 255, 255, 0.4f));
                                    blinkCountdown = blinkDelay;
                                }
                                else
                                {
                                    blinkCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                                }
                            }

                            foreach (LocalNetworkGamer gamer2 in networkSession.LocalGamers)
                            {
                                if (gamer2.IsReady)
                                {

                                    LocalPlayerProfile gamer2Profile = gamer2.Tag as LocalPlayerProfile;

                                    if (!gamerProfile.isDead)
                                    {
                                        // Skriv ut namnet på alla som inte är denna spelare
                                        if (!(gamerProfile.playerId == gamer2Profile.playerId))
                                        {
                                            // Each other player's tag is drawn with the viewer's
                                            // camera, using the look direction plus the vertical
                                            // look offset.
                                            gamer2Profile.DrawGamerTag(ScreenManager.GraphicsDevice.Viewport, gamerProfile.playerCamera.view, gamerProfile.playerCamera.projection, ScreenManager.SpriteBatch, gameFont, gamerProfile.playerCamera.cameraPosition, gamerProfile.playerCamera.cameraDirection + gamerProfile.playerCamera.cameraLookUpDown, currentMap);
                                        }
                                    }
                                }
                            }
                            spriteBatch.End();
                        }
                        else if(gamerProfile.isDead && !hasGameEnded)
                        {
                            // Darkens this viewport before the death message, and the message
                            // follows its own scaled line sizes centred in the viewport.
                            ScreenManager.FadeBackBufferToBlack(0.5f);

                            spriteBatch.Begin();
                            // Spelaren är död och ska få upp respaw meddelande
                            string text = "You were killed by " + gamerProfile.killedByGamerTag;
                            string text2 = "Respawn in " + gamerProfile.spawnCountDown / 1000 + " seconds" ;
                            SpriteFont deadFont = ScreenManager.Font;
                            Vector2 centerAllign = new Vector2(viewport.Width / 2, viewport.Height / 2);
                            Vector2 textOrigin = deadFont.MeasureString(text) / 2;
                            // The message colour fades with the screen transition.
                            Color textC = new Color(200, 0, 0) * TransitionAlpha;
                            float textSize = 1f;

                            spriteBatch.DrawString(deadFont, text, centerAllign, textC, 0, textOrigin, textSize, SpriteEffects.None, 0);
                            spriteBatch.DrawString(deadFont, text2, centerAllign + new Vector2(0,40), textC, 0, deadFont.MeasureString(text2) / 2, textSize, SpriteEffects.None, 0);
                            spriteBatch.End();
                        }

                        // Combines the screen transition and the pause fade. Example: fully
                        // transitioned in, TransitionAlpha is 1 and pauseAlpha is 1, so Lerp(0, 1,
                        // 0.5) gives 0.5, a half-black overlay.
                        if (TransitionPosition > 0 || pauseAlpha > 0)
                        {
                            float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                            ScreenManager.FadeBackBufferToBlack(alpha);
                        }
                        #endregion

                        // Restores the full viewport so the next player's pass, and any screen
                        // drawn after this one, start from the whole screen.
                        ScreenManager.GraphicsDevice.Viewport = originalViewport;
                    }
                } 
        }
    }
}
