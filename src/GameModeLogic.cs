/*
 * Runs a networked match and draws its HUD, leaving the mode-specific rules to derived classes.
 * The constructor loads HUD textures, a font and blood particles, and SetUpNetworkGameCamera
 * places the starting camera. Each frame, UpdateGameMode calls UpdateNetworkSession. That method
 * has every local gamer send its state and test bullet hits, lets the host push deaths, positions
 * and barrels for every gamer, pumps the session, and then drains incoming packets. Host and
 * clients exchange messages that start with a type byte: 0 position, 1 death, 2 wound, 3 barrel
 * removal. One packetWriter and one packetReader are shared across all of them. DrawGameMode
 * renders other players, map scenery, shots, blood and the 2D overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using Audio3D;

namespace PelteLio
{
    /// <summary>
    /// The instance is also the emitter passed to every 3D sound it plays. Its position, forward,
    /// up and velocity are overwritten before each play, so they hold whatever the last sound or
    /// listener update set.
    /// </summary>
    public abstract class GameModeLogic : IAudioEmitter
    {
        /// <summary>
        /// When this is null, UpdateGameMode does nothing and the player, shot and gamer-tag
        /// drawing is skipped, but grass, trees and the HUD still draw.
        /// </summary>
        public NetworkSession networkSession = null;

        #region members
        /// <summary>
        /// Remaining match time in milliseconds. The constructor replaces this default from
        /// Program.totalGameTimeMilliseconds. UpdateGameMode counts it down and the HUD shows it as
        /// m:ss.
        /// </summary>
        public int totalGameTime = 300000;
        /// <summary>
        /// While the camera is wounded, the red overlay is drawn on one frame whenever
        /// blinkCountdown is at or below zero. blinkCountdown is then reset to this delay and
        /// counted down frame by frame, so the flash repeats about once per delay.
        /// </summary>
        public int blinkDelay = 1000;
        public int blinkCountdown = 0;
        public bool hasGameEnded = false;
        /// <summary>
        /// A kill sets bloodEffectCounter to this value. DrawGameMode draws particles while the
        /// counter is non-negative and subtracts each frame's milliseconds, so -1 means no effect
        /// is running.
        /// </summary>
        public int bloodEffectTime = 5000;
        public int bloodEffectCounter = -1;
        /// <summary>
        /// Decides whether a client-detected hit kills (below 0.5) or only wounds.
        /// </summary>
        public Random rndGenerator = new System.Random();
        #endregion

        #region network stuff

        // Packets to transmit network data.
        public PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Every incoming packet is read into this same reader, so a message must be read
        /// completely before the next ReceiveData call.
        /// </summary>
        public PacketReader packetReader = new PacketReader();

        #endregion

        #region graphics members
        /// <summary>
        /// Kept for building cameras. DrawGamerTags reads the viewport from graphicsDevice.
        /// </summary>
        private ContentManager content;
        private GraphicsDevice graphicsDevice;
        public Texture2D crosshairTexture;
        public Texture2D redPoint;
        public Texture2D redBackground;
        public Texture2D zoomCrosshair;
        /// <summary>
        /// Emits the burst added in UpdateLocalGamer; bloodEffectStartPosition keeps where it
        /// began.
        /// </summary>
        public BloodParticles bloodEffects;
        public Vector3 bloodEffectStartPosition;
        #endregion

        #region audio members
        /// <summary>
        /// Emitter state that Audio3D reads through the IAudioEmitter properties below.
        /// </summary>
        public Vector3 position;
        public Vector3 forward;
        public Vector3 up;
        public Vector3 velocity;

        // Get Position of player depending on which gamemode is played
        public abstract Vector3 GetStartPosition(PlayerProfile playerProfile);

        public Vector3 Position { get { return position; } set { position = value; } }
        public Vector3 Forward { get { return forward; } set { forward = value; } }
        public Vector3 Up { get { return up; } set { up = value; } }
        /// <summary>
        /// Only this class and derived classes can set velocity; the camera direction times speed,
        /// or zero for a victim, is written here before sounds play.
        /// </summary>
        public Vector3 Velocity { get { return velocity; } protected set { velocity = value; } }
        #endregion

        #region 2Dgraphics stuff
        public SpriteBatch spriteBatch;
        public SpriteFont gameFont;
        /// <summary>
        /// DrawGameMode sets textColor and textScale every frame before calling DrawSpecific2D, so
        /// derived drawing can reuse them.
        /// </summary>
        public Color textColor;
        public float textScale;
        #endregion

        #region abstract methods

        public abstract void GetBackToGame(SpawnScreen spawnScreen);

        public abstract void AddEndGameScreen(ScreenManager screenManager);

        /// <summary>
        /// Called every networked frame after the timer is decremented, so derived checks see the
        /// updated totalGameTime.
        /// </summary>
        public abstract void CheckIfGameHasEnded(GameTime gameTime, IMap currentMap);

        /// <summary>
        /// Called while the spriteBatch begun in DrawGameMode is still open. The last argument
        /// receives the pulsing text scale, 0.1 to 0.3.
        /// </summary>
        public abstract void DrawSpecific2D(Viewport viewPort, Camera gameCamera, IMap currentMap, float scaleBarrel);

        /// <summary>
        /// Called on the shooter's machine when a hit becomes a kill; it receives the victim's
        /// profile.
        /// </summary>
        public abstract void CalculateNumberOfKills(PlayerProfile playerProfile, Camera gameCamera);

        /// <summary>
        /// Called on the host once per gamer, after that gamer's position broadcast has been
        /// written and sent.
        /// </summary>
        public abstract void UpdateServerBarrels(NetworkPlayerProfile networkPlayer, IMap currentMap, AudioManager audioManager);


        #endregion


        /// <summary>
        /// Sets the match length from Program, overriding the field default, then loads the HUD
        /// assets and builds the blood particle system with the same content manager and device.
        /// </summary>
        public GameModeLogic(NetworkSession networkSession, ContentManager content, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            this.networkSession = networkSession;
            totalGameTime = Program.totalGameTimeMilliseconds;
            this.content = content;
            this.graphicsDevice = graphicsDevice;
            this.spriteBatch = spriteBatch;

            crosshairTexture = this.content.Load<Texture2D>("Textures/crosshair");
            redPoint = this.content.Load<Texture2D>("Textures/red-arrow");
            redBackground = this.content.Load<Texture2D>("Textures/redbackground");
            zoomCrosshair = this.content.Load<Texture2D>("Textures/zoomCrosshair");
            gameFont = content.Load<SpriteFont>("Fonts/gamefont");

            bloodEffects = new BloodParticles(this.content, this.graphicsDevice);
        }

        #region set up game

        /// <summary>
        /// Without a session, the camera starts at the origin facing -Z as a non-attacker.
        /// Otherwise the local gamer's profile decides both the start position and the side.
        /// Attackers face +Z and get a player model turned 180 degrees about Y.
        /// </summary>
        public Camera SetUpNetworkGameCamera(GraphicsDevice graphicsDevice)
        {
            Vector3 cameraPosition = new Vector3(0.0f, 0.0f, 0.0f);
            bool isAttacking = false;
            if (networkSession != null)
            {
                // With several local gamers, the last one enumerated decides the position and
                // side.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    NetworkPlayerProfile networkPlayer = gamer.Tag as NetworkPlayerProfile;
                    isAttacking = networkPlayer.isAttacking;
                    cameraPosition = GetStartPosition(networkPlayer);
                }
            }


            Camera gameCamera;
            if (isAttacking)
            {
                gameCamera = new Camera(content, cameraPosition, new Vector3(0, 0, 1), new Vector3(0, 1, 0), this.graphicsDevice);
                gameCamera.playerModel.rotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(180.0f));
            }
            else
            {
                gameCamera = new Camera(content, cameraPosition, new Vector3(0, 0, -1), new Vector3(0, 1, 0), this.graphicsDevice);
            }

            gameCamera.isAttacking = isAttacking;

            return gameCamera;
        }

        #endregion

        #region more audio stuff
        /// <summary>
        /// Moves the listener to the camera and also moves this emitter there, with velocity equal
        /// to the camera direction times its speed.
        /// </summary>
        private void UpdateAudioForBackgroundSound(Camera gameCamera, AudioManager audioManager)
        {
            // Update the listener to match the camera
            audioManager.listener.Position = gameCamera.cameraPosition;
            audioManager.listener.Forward = gameCamera.cameraDirection;
            audioManager.listener.Up = Vector3.Up;
            audioManager.listener.Velocity = gameCamera.cameraDirection * gameCamera.cameraSpeed;

            Position = gameCamera.cameraPosition;
            Forward = gameCamera.cameraDirection;
            Up = Vector3.Up;
            Velocity = gameCamera.cameraDirection * gameCamera.cameraSpeed;
        }

        /// <summary>
        /// Plays the choke sound from a victim's soldier position with zero velocity; used when the
        /// local player scores a kill.
        /// </summary>
        private void PlayChokeSound(NetworkPlayerProfile networkPlayer, AudioManager audioManager)
        {
            Position = networkPlayer.soldierPosition;
            Forward = networkPlayer.direction;
            Up = Vector3.Up;
            Velocity = Vector3.Zero;

            // Play a sound
            audioManager.Play3DSound("choke", false, this);
        }

        /// <summary>
        /// Plays the choke sound from the camera itself; used when the local gamer is the one
        /// killed.
        /// </summary>
        private void PlayChokeSound(Camera gameCamera, AudioManager audioManager)
        {
            Position = gameCamera.cameraPosition;
            Forward = gameCamera.cameraDirection;
            Up = Vector3.Up;
            Velocity = gameCamera.cameraDirection * gameCamera.cameraSpeed;

            // Play a sound
            audioManager.Play3DSound("choke", false, this);
        }

        #endregion

        #region update methods

        /// <summary>
        /// Order matters: network traffic is handled first, then the timer, then the audio
        /// listener, and finally the end check sees the new time.
        /// </summary>
        public void UpdateGameMode(GameTime gameTime, Camera gameCamera, DynamicResourcesManager dynamicResourceManager, IMap currentMap, AudioManager audioManager)
        {
            if (networkSession != null)
            {
                UpdateNetworkSession(gameTime, gameCamera, dynamicResourceManager, currentMap, audioManager);
                // Each frame takes off the whole milliseconds the game clock passed, so the
                // fractions of a frame are not lost.
                if (totalGameTime > -1)
                {
                    // Subtracting truncated totals instead of the truncated elapsed time keeps the
                    // sum exact. For example, at 1016.7 ms total with 16.7 ms elapsed this takes
                    // off 1016 - 1000 = 16, and at 1033.4 ms it takes 1033 - 1016 = 17. Once the
                    // value drops to -1 or below it stops, so it can finish slightly negative.
                    totalGameTime -= (int)gameTime.TotalGameTime.TotalMilliseconds -
                                     (int)(gameTime.TotalGameTime - gameTime.ElapsedGameTime).TotalMilliseconds;
                }

                // Update the listener to match the camera
                UpdateAudioForBackgroundSound(gameCamera, audioManager);

                // Check if game has ended
                CheckIfGameHasEnded(gameTime, currentMap);
            }
        }

        /// <summary>
        /// Everything written before networkSession.Update is queued for this frame's pump, and
        /// incoming packets are read only after it. A host's own gamer is handled by the host
        /// branch when reading, not as a client.
        /// </summary>
        private void UpdateNetworkSession(GameTime gameTime, Camera gameCamera, DynamicResourcesManager dynamicResourceManager, IMap currentMap, AudioManager audioManager)
        {
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                SendPositionDataFromClient(localGamer, gameCamera, dynamicResourceManager);
                UpdateLocalGamer(localGamer, gameCamera, dynamicResourceManager, currentMap, audioManager);
            }

            // On the host, each gamer including the host's own gets respawn handling, a type 0
            // broadcast and a barrel update.
            if (networkSession.IsHost)
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    NetworkPlayerProfile networkPlayer = gamer.Tag as NetworkPlayerProfile;
                    UpdateServerDeaths(gamer, networkPlayer, gameTime, gameCamera);
                    UpdateServerPositions(networkPlayer);
                    UpdateServerBarrels(networkPlayer, currentMap, audioManager);
                }
            }

            networkSession.Update();

            if (networkSession != null)
            {
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                {
                    if (localGamer.IsHost)
                    {
                        ServerReadInputFromClients(localGamer, gameCamera, audioManager);
                    }
                    else
                    {
                        ClientReadGameStateFromServer(localGamer, gameCamera, currentMap, audioManager);
                    }
                }
            }
        }

        #region extra network stuff (send/update/read packets)
        /// <summary>
        /// Copies the camera's model state and the shooting flag into the local profile for every
        /// local gamer. Only non-hosts send it, as a type 0 message to the host, with InOrder
        /// delivery. The host reads clipNumber as a byte and numberOfKills as an Int16, so those
        /// fields must write those sizes.
        /// </summary>
        private void SendPositionDataFromClient(LocalNetworkGamer gamer, Camera gameCamera, DynamicResourcesManager dynamicResourceManager)
        {
            NetworkPlayerProfile localProfile = gamer.Tag as NetworkPlayerProfile;
            byte messageType = 0;

            localProfile.soldierPosition = gameCamera.playerModel.position;
            localProfile.rotation = gameCamera.playerModel.rotationQuaternion;
            localProfile.clipNumber = gameCamera.playerModel.clipNumber;
            localProfile.numberOfKills = gameCamera.numberOfKills;
            localProfile.isShooting = dynamicResourceManager.isShooting;

            if (!networkSession.IsHost)
            {
                packetWriter.Write(messageType);
                packetWriter.Write(localProfile.soldierPosition);
                packetWriter.Write(localProfile.rotation);
                packetWriter.Write(localProfile.clipNumber);
                packetWriter.Write(localProfile.numberOfKills);
                packetWriter.Write(localProfile.isShooting);
                gamer.SendData(packetWriter, SendDataOptions.InOrder, networkSession.Host);
            }
        }

        /// <summary>
        /// Each remote gamer is tested against this machine's bullets. A hit is settled here at
        /// random, then reported. Clients send it to the host reliably; the host broadcasts it
        /// directly, since it never receives its own messages.
        /// </summary>
        private void UpdateLocalGamer(LocalNetworkGamer localGamer, Camera gameCamera, DynamicResourcesManager dynamicResourceManager, IMap currentMap, AudioManager audioManager)
        {
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                if (!(localGamer.Id == gamer.Id))
                {
                    NetworkPlayerProfile otherPlayer = gamer.Tag as NetworkPlayerProfile;
                    bool gotShot = dynamicResourceManager.BulletCollisionOnClient(localGamer, otherPlayer, currentMap);
                    if (gotShot)
                    {
                        // For example, 0.3 gives a kill (type 1) and 0.7 gives a wound (type 2).
                        double rndValue = rndGenerator.NextDouble();
                        byte messageType;
                        if (rndValue < 0.5)
                        {
                            messageType = 1;
                            otherPlayer.isDead = true;
                            otherPlayer.killedByGamerId = localGamer.Id;
                            bloodEffectCounter = bloodEffectTime;
                            // The burst starts at the centre of the victim's second bounding
                            // sphere, with 80 particles.
                            bloodEffectStartPosition = otherPlayer.soldier.boundingSpheres[1].Center;
                            bloodEffects.AddParticles(80, bloodEffectStartPosition);
                            PlayChokeSound(otherPlayer, audioManager);
                            CalculateNumberOfKills(otherPlayer, gameCamera);
                        }
                        else
                        {
                            messageType = 2;
                            otherPlayer.isWounded = true;
                        }

                        if (!networkSession.IsHost)
                        {
                            // A client's type 1 message carries victim id, isDead and killer id,
                            // three fields. The host's type 1 broadcast adds isWounded, and each
                            // reader expects the count for its own direction.
                            if (messageType == 1)
                            {
                                packetWriter.Write(messageType);
                                packetWriter.Write(gamer.Id);
                                packetWriter.Write(otherPlayer.isDead);
                                packetWriter.Write(otherPlayer.killedByGamerId);
                            }
                            if (messageType == 2)
                            {
                                packetWriter.Write(messageType);
                                packetWriter.Write(gamer.Id);
                                packetWriter.Write(otherPlayer.isWounded);
                            }
                            localGamer.SendData(packetWriter, SendDataOptions.Reliable, networkSession.Host);
                        }
                        if (networkSession.IsHost)
                        {
                            if (messageType == 1) SendDeathDataFromServer(otherPlayer);
                            if (messageType == 2) SendWoundedDataFromServer(otherPlayer);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Runs only for dead players. When UpdateSpawnTime clears isDead, the respawn goes out as
        /// a type 1 message. If the player is the host's own gamer, the camera flags are copied
        /// here, because the host skips packets from local senders.
        /// </summary>
        private void UpdateServerDeaths(NetworkGamer gamer, NetworkPlayerProfile networkPlayer, GameTime gameTime, Camera gameCamera)
        {
            if (networkPlayer.isDead)
            {
                networkPlayer.UpdateSpawnTime(gameTime);
                if (!networkPlayer.isDead)
                {
                    SendDeathDataFromServer(networkPlayer);
                    if (gamer.IsHost)
                    {
                        gameCamera.isDead = networkPlayer.isDead;
                        gameCamera.isWounded = networkPlayer.isWounded;
                    }
                }
            }
        }

        /// <summary>
        /// Broadcasts one gamer's state to the whole session. Unlike the client message, it starts
        /// with playerId and ends with collectedBarrels, so clients know whom it describes. Host is
        /// cast to LocalNetworkGamer because this only runs when the session is hosted here.
        /// </summary>
        private void UpdateServerPositions(NetworkPlayerProfile player)
        {
            byte messageType = 0;

            packetWriter.Write(messageType);
            packetWriter.Write(player.playerId);
            packetWriter.Write(player.soldierPosition);
            packetWriter.Write(player.rotation);
            packetWriter.Write(player.clipNumber);
            packetWriter.Write(player.numberOfKills);
            packetWriter.Write(player.isShooting);
            packetWriter.Write(player.collectedBarrels);
            LocalNetworkGamer localGamer = (LocalNetworkGamer)networkSession.Host;
            localGamer.SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Reliable broadcast of a death or respawn: id, isDead, killer id and isWounded.
        /// </summary>
        private void SendDeathDataFromServer(NetworkPlayerProfile player)
        {
            byte messageType = 1;

            packetWriter.Write(messageType);
            packetWriter.Write(player.playerId);
            packetWriter.Write(player.isDead);
            packetWriter.Write(player.killedByGamerId);
            packetWriter.Write(player.isWounded);
            LocalNetworkGamer localGamer = (LocalNetworkGamer)networkSession.Host;
            localGamer.SendData(packetWriter, SendDataOptions.Reliable);
        }

        /// <summary>
        /// Reliable broadcast of a wound: id and isWounded.
        /// </summary>
        private void SendWoundedDataFromServer(NetworkPlayerProfile player)
        {
            byte messageType = 2;

            packetWriter.Write(messageType);
            packetWriter.Write(player.playerId);
            packetWriter.Write(player.isWounded);
            LocalNetworkGamer localGamer = (LocalNetworkGamer)networkSession.Host;
            localGamer.SendData(packetWriter, SendDataOptions.Reliable);
        }

        /// <summary>
        /// Drains every pending packet this frame and dispatches on the leading type byte. A type
        /// value other than 0 to 2 matches no branch, and the rest of that packet goes unread.
        /// </summary>
        private void ServerReadInputFromClients(LocalNetworkGamer gamer, Camera gameCamera, AudioManager audioManager)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);

                // Discard any messages sent by the server.
                if (!sender.IsLocal)
                {
                    byte messageType = packetReader.ReadByte();


                    #region determine messageType
                    // A position update always applies to the sender's own profile, so no id is
                    // read.
                    if (messageType == 0)
                    {
                        NetworkPlayerProfile networkPlayer = sender.Tag as NetworkPlayerProfile;
                        networkPlayer.soldierPosition = packetReader.ReadVector3();
                        networkPlayer.rotation = packetReader.ReadQuaternion();
                        networkPlayer.clipNumber = packetReader.ReadByte();
                        networkPlayer.numberOfKills = packetReader.ReadInt16();
                        networkPlayer.isShooting = packetReader.ReadBoolean();
                    }

                    if (messageType == 1)
                    {
                        byte deadGamerId = packetReader.ReadByte();
                        bool isDead = packetReader.ReadBoolean();
                        byte killedByGamerId = packetReader.ReadByte();

                        NetworkGamer networkGamer = networkSession.FindGamerById(deadGamerId);
                        if (networkGamer != null)
                        {
                            NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;
                            // A victim already marked dead is ignored. If two clients report the
                            // same kill, only the first report sets the killer id and is
                            // broadcast.
                            if (!networkPlayer.isDead)
                            {
                                networkPlayer.isDead = isDead;
                                networkPlayer.killedByGamerId = killedByGamerId;
                                // When the victim is the host's own gamer, the choke plays only if
                                // the camera was still alive, and the camera takes the death
                                // directly.
                                if (networkGamer.IsHost)
                                {
                                    if (!gameCamera.isDead)
                                        PlayChokeSound(gameCamera, audioManager);
                                    gameCamera.isDead = networkPlayer.isDead;
                                    gameCamera.killedByGamerId = networkPlayer.killedByGamerId;
                                }
                                SendDeathDataFromServer(networkPlayer);
                            }
                        }
                    }

                    if (messageType == 2)
                    {
                        byte deadGamerId = packetReader.ReadByte();
                        bool isWounded = packetReader.ReadBoolean();
                        NetworkGamer networkGamer = networkSession.FindGamerById(deadGamerId);
                        if (networkGamer != null)
                        {
                            NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;
                            // Repeated wound reports for an already wounded player cause no state
                            // change and no new broadcast.
                            if (!networkPlayer.isWounded)
                            {
                                networkPlayer.isWounded = isWounded;
                                if (networkGamer.IsHost)
                                {
                                    gameCamera.isWounded = networkPlayer.isWounded;
                                }
                                SendWoundedDataFromServer(networkPlayer);
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Each field is read before the gamer lookup, so an unknown id still leaves the reader at
        /// the end of that message.
        /// </summary>
        public void ClientReadGameStateFromServer(LocalNetworkGamer gamer, Camera gameCamera, IMap currentMap, AudioManager audioManager)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);

                byte messageType = packetReader.ReadByte();

                #region determine messageType
                if (messageType == 0)
                {
                    byte playerId = packetReader.ReadByte();
                    Vector3 playerPosition = packetReader.ReadVector3();
                    Quaternion playerRotation = packetReader.ReadQuaternion();
                    byte playerClip = packetReader.ReadByte();
                    Int16 playerKills = packetReader.ReadInt16();
                    bool playerIsShooting = packetReader.ReadBoolean();
                    byte collectedBarrels = packetReader.ReadByte();

                    NetworkGamer networkGamer = networkSession.FindGamerById(playerId);
                    if (networkGamer != null)
                    {
                        NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;
                        // This gamer's own position, rotation, clip, kills and shooting state are
                        // not overwritten by the host's echo. collectedBarrels is always taken
                        // from the host and mirrored into the camera for the local gamer.
                        if (networkGamer.Id != gamer.Id)
                        {
                            networkPlayer.soldierPosition = playerPosition;
                            networkPlayer.rotation = playerRotation;
                            networkPlayer.clipNumber = playerClip;
                            networkPlayer.numberOfKills = playerKills;
                            networkPlayer.isShooting = playerIsShooting;
                        }
                        networkPlayer.collectedBarrels = collectedBarrels;
                        if (networkGamer.Id == gamer.Id)
                        {
                            gameCamera.collectedBarrels = networkPlayer.collectedBarrels;
                        }
                    }
                }

                if (messageType == 1)
                {
                    byte playerId = packetReader.ReadByte();
                    bool playerIsDead = packetReader.ReadBoolean();
                    byte playerKilledById = packetReader.ReadByte();
                    bool playerIsWounded = packetReader.ReadBoolean();

                    NetworkGamer networkGamer = networkSession.FindGamerById(playerId);
                    if (networkGamer != null)
                    {
                        NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;
                        // Death state is applied as sent, so it also covers respawns with isDead
                        // false. For this gamer, the choke plays whenever the camera was alive
                        // when the message arrived.
                        networkPlayer.isDead = playerIsDead;
                        networkPlayer.killedByGamerId = playerKilledById;
                        networkPlayer.isWounded = playerIsWounded;
                        if (networkGamer.Id == gamer.Id)
                        {
                            if (!gameCamera.isDead)
                                PlayChokeSound(gameCamera, audioManager);
                            gameCamera.isDead = networkPlayer.isDead;
                            gameCamera.killedByGamerId = networkPlayer.killedByGamerId;
                            gameCamera.isWounded = networkPlayer.isWounded;
                        }
                    }
                }

                if (messageType == 2)
                {
                    byte playerId = packetReader.ReadByte();
                    bool playerIsWounded = packetReader.ReadBoolean();

                    NetworkGamer networkGamer = networkSession.FindGamerById(playerId);
                    if (networkGamer != null)
                    {
                        NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;
                        networkPlayer.isWounded = playerIsWounded;
                        if (networkGamer.Id == gamer.Id)
                        {
                            gameCamera.isWounded = networkPlayer.isWounded;
                        }
                    }
                }

                // A barrel removal carries only a byte id, which the map resolves and removes.
                if (messageType == 3)
                {
                    byte barrelId = packetReader.ReadByte();
                    currentMap.CheckForItemToRemove(barrelId, audioManager);
                }
                #endregion
            }
        }
        #endregion
        #endregion

        #region draw methods

        /// <summary>
        /// Draw order: other players, which also updates every profile, then grass and trees, enemy
        /// shots, and the blood effect. The HUD is drawn in a single Begin/End only while the
        /// camera is alive and the match is running.
        /// </summary>
        public void DrawGameMode(GameTime gameTime, Camera gameCamera, AudioManager audioManager, Viewport viewPort, IMap currentMap)
        {
            // Draw Network game if networksession is active
            if (networkSession != null && !hasGameEnded)
            {
                DrawNetworkSession(gameTime, gameCamera, audioManager);
            }

            #region static textures
            currentMap.DrawGrass(gameCamera.view, gameCamera.projection, gameTime);
            currentMap.DrawTrees(gameCamera.view, gameCamera.projection, gameCamera.cameraPosition);

            if (networkSession != null && !hasGameEnded)
            {
                DrawEnemyShots(gameTime, gameCamera);
            }

            if (bloodEffectCounter >= 0)
            {
                bloodEffects.DrawBloodEffect(gameTime, gameCamera.view, gameCamera.projection);
                bloodEffectCounter -= gameTime.ElapsedGameTime.Milliseconds;
            }
            #endregion

            #region 2D stuff
            int titleSafeX = viewPort.TitleSafeArea.Left;
            int titleSafeXmax = viewPort.TitleSafeArea.Right;
            int titleSafeY = viewPort.TitleSafeArea.Top;
            int titleSafeYmax = viewPort.TitleSafeArea.Bottom;

            if (!gameCamera.isDead && !hasGameEnded)
            {
                spriteBatch.Begin();
                textScale = 0.8f;
                textColor = Color.White;
                if (gameCamera.isAttacking)
                    textColor = Color.Black;

                // For example, 125400 ms gives min 2 and seconds (125400 - 120000) / 1000 = 5,
                // shown as "2:05". A slightly negative time such as -16 truncates to "0:00".
                int min = totalGameTime / 60000;
                String timerString = min + ":" + string.Format("{0:00}", (totalGameTime - min * 60000) / 1000);
                spriteBatch.Draw(crosshairTexture,
                    new Vector2(viewPort.Width / 2 - crosshairTexture.Width / 2,
                        viewPort.Height / 2 - crosshairTexture.Height / 2), Color.White);

                if (gameCamera.isZooming)
                {
                    spriteBatch.Draw(zoomCrosshair,
                    new Vector2(viewPort.Width / 2 - zoomCrosshair.Width / 2,
                        viewPort.Height / 2 - zoomCrosshair.Height / 2), Color.White);
                }

                // Draw time left
                spriteBatch.DrawString(gameFont, timerString, new Vector2(titleSafeXmax - gameFont.MeasureString(timerString).X * textScale - 10.0f, titleSafeY + 30.0f), textColor, 0f, Vector2.Zero, textScale, SpriteEffects.None, 0f);
                // Draw mini-map
                spriteBatch.Draw(currentMap.minimap, new Rectangle(titleSafeX + 10, titleSafeYmax - 139, 129, 129), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, 0);

                // World units map to minimap pixels at 100 to 1, and the +64 below offsets from
                // the minimap's centre. For example, X = -3200 gives -32, so the pointer sits 42
                // px right of the minimap's left edge.
                int xMiniMap = (int)(gameCamera.cameraPosition.X / 100.0f);
                int zMiniMap = (int)(gameCamera.cameraPosition.Z / 100.0f);

                double time = gameTime.TotalGameTime.TotalSeconds;
                // pulsate swings from 0 to 2 about once per 1.05 s, so the pointer scale ranges
                // from 0.2 to 1.0 and the text scale from 0.1 to 0.3.
                float pulsate = (float)Math.Sin(time * 6.0) + 1.0f;
                float scaleBarrel = 0.2f + pulsate * 0.4f;
                float scaleText = 0.1f + pulsate * 0.1f;
                // Calculate position for pointer ON minimap
                Vector3 cross = Vector3.Cross(gameCamera.cameraDirection, Vector3.Up);
                float rotationCos = Vector3.Dot(new Vector3(0f, 0f, -1f), gameCamera.cameraDirection);
                float rotationSine = Vector3.Dot(new Vector3(0f, 0f, -1f), cross);
                // The clamp keeps rounding errors just beyond plus or minus 1 from making Acos
                // return NaN.
                rotationCos = MathHelper.Clamp(rotationCos, -1f, 1f);
                float rotationHelper = (float)Math.Acos(rotationCos);
                if (rotationSine < 0)
                    rotationHelper *= -1;

                // Draw pointer on minimap
                spriteBatch.Draw(redPoint,
                    new Vector2(titleSafeX + 10 + xMiniMap + 64, titleSafeYmax - 139 + zMiniMap + 64),
                    null,
                    Color.White, -rotationHelper, new Vector2(8f, 8f), scaleBarrel, SpriteEffects.None, 0);

                // Blink in red when wounded
                if (gameCamera.isWounded && !gameCamera.isDead)
                {
                    if (blinkCountdown <= 0)
                    {
                        // Covers the whole viewport with a translucent red texture on the blink
                        // frame only.
                        spriteBatch.Draw(redBackground, new Rectangle(0, 0, viewPort.Width, viewPort.Height),
                            new Microsoft.Xna.Framework.Color(255, 255, 255, 0.4f));
                        blinkCountdown = blinkDelay;
                    }
                    else
                    {
                        blinkCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                    }
                }
                
                // Lets the derived mode add its own 2D elements inside the same batch, with the
                // pulsing text scale.
                DrawSpecific2D(viewPort, gameCamera, currentMap, scaleText);
                
                if (networkSession != null)
                    DrawGamerTags(gameCamera, spriteBatch, gameFont, currentMap);
                
                spriteBatch.End();
            }
            #endregion
        }

        /// <summary>
        /// Every gamer's profile is updated once per local gamer each frame. Only remote gamers are
        /// drawn, and nothing is drawn while the camera is dead.
        /// </summary>
        private void DrawNetworkSession(GameTime gameTime, Camera gameCamera, AudioManager audioManager)
        {
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    NetworkPlayerProfile networkPlayer = gamer.Tag as NetworkPlayerProfile;
                    networkPlayer.UpdatePlayerProfile(gameTime, audioManager);

                    if (!gameCamera.isDead)
                    {
                        //Do not draw local player
                        if (!(localGamer.Id == gamer.Id))
                        {
                            networkPlayer.DrawPlayerProfile(gameCamera.view, gameCamera.projection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drawn after the trees, and only for remote gamers while the local camera is alive.
        /// </summary>
        private void DrawEnemyShots(GameTime gameTime, Camera gameCamera)
        {
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    NetworkPlayerProfile networkPlayer = gamer.Tag as NetworkPlayerProfile;

                    if (!gameCamera.isDead)
                    {
                        if (!(localGamer.Id == gamer.Id))
                        {
                            networkPlayer.DrawShotEffect(gameTime, gameCamera.view, gameCamera.projection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here the local gamer is excluded by comparing against the profile's playerId. The view
        /// direction passed on is the camera direction plus its look-up/down offset.
        /// </summary>
        private void DrawGamerTags(Camera gameCamera, SpriteBatch spriteBatch, SpriteFont spriteFont, IMap currentMap)
        {
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    // Look up what data is associated with this network gamer.
                    NetworkPlayerProfile networkPlayer = gamer.Tag as NetworkPlayerProfile;

                    if (!gameCamera.isDead)
                    {
                        //Do not draw gamer tag for local player
                        if (!(localGamer.Id == networkPlayer.playerId))
                        {
                            networkPlayer.DrawGamerTag(graphicsDevice.Viewport, gameCamera.view, gameCamera.projection,
                            spriteBatch, spriteFont, gameCamera.cameraPosition, gameCamera.cameraDirection + gameCamera.cameraLookUpDown, currentMap);
                        }
                    }
                }
            }
        }

        #endregion

    }
}
