#region Using statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The lobby of a System Link session: lists the gamers, the host and who is ready. Select
    /// toggles the local gamer's ready flag, cancel leaves the session. Once everyone is ready the
    /// host sends its match settings and starts the game, and every program loads the match when
    /// the session is playing. An ended session takes the player to the main menu.
    /// </summary>
    class LobbyScreen : GameScreen
    {
        #region Fields

        private NetworkSession networkSession;

        private PacketWriter packetWriter = new PacketWriter();
        private PacketReader packetReader = new PacketReader();

        #endregion

        #region Initialization


        public LobbyScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        #endregion

        #region Handle Input


        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                    gamer.IsReady = !gamer.IsReady;
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                LeaveSession();
            }
        }


        /// <summary>
        /// Leaves (or, for the host, ends) the session and goes back to the main menu.
        /// </summary>
        private void LeaveSession()
        {
            networkSession.Dispose();
            ScreenManager.Game.Services.RemoveService(typeof(NetworkSession));

            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }


        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Once this screen is leaving, the next screen has taken over the session.
            if (IsExiting)
                return;

            if (networkSession.SessionState != NetworkSessionState.Ended)
                networkSession.Update();

            // The host has gone or the connection is lost: the message was shown when the session
            // ended (CreateOrFindSessionScreen.EnterSession).
            if (networkSession.SessionState == NetworkSessionState.Ended)
            {
                LeaveSession();
                return;
            }

            ReceiveSettings();

            if (networkSession.SessionState == NetworkSessionState.Lobby)
            {
                if (networkSession.IsHost && networkSession.IsEveryoneReady)
                {
                    SendSettings();
                    networkSession.StartGame();
                }
            }
            else if (networkSession.SessionState == NetworkSessionState.Playing)
            {
                CreateGamerProfiles();

                LoadingScreen.Load(ScreenManager, true, null, new NetworkGameScreen(networkSession));
            }
        }


        /// <summary>
        /// The host's settings for the next match: mode, map, time, kill limit and which team the
        /// first gamer joins. They are sent before the game starts, so a joiner has them when its
        /// session turns to Playing.
        /// </summary>
        private void SendSettings()
        {
            packetWriter.Write((byte)PacketType.Settings);
            packetWriter.Write(Program.gameMode);
            packetWriter.Write(Program.currentMap);
            packetWriter.Write(Program.totalGameTimeMilliseconds);
            packetWriter.Write(Program.maxKills);
            packetWriter.Write(Program.isAttackingTeam);

            networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder);
        }


        /// <summary>
        /// Reads every packet waiting in the lobby. The host's settings are stored in Program;
        /// anything else (leftovers of the last match, the host's own packets) is dropped.
        /// </summary>
        private void ReceiveSettings()
        {
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(packetReader, out sender);

                    if (sender != null && !sender.IsLocal && sender.IsHost &&
                        packetReader.ReadByte() == (byte)PacketType.Settings)
                    {
                        Program.gameMode = packetReader.ReadByte();
                        Program.currentMap = packetReader.ReadByte();
                        Program.totalGameTimeMilliseconds = packetReader.ReadInt32();
                        Program.maxKills = packetReader.ReadInt32();
                        Program.isAttackingTeam = packetReader.ReadBoolean();
                    }
                }
            }
        }


        /// <summary>
        /// Gives every gamer a NetworkPlayerProfile for the match. Gamers are taken by id, so the
        /// teams come out the same on every machine; they alternate as in SplitScreenGame, and
        /// Program.isAttackingTeam flips for the next match. The game's content manager is used,
        /// as it outlives this screen and the match.
        /// </summary>
        private void CreateGamerProfiles()
        {
            bool isAttacking = Program.isAttackingTeam;

            foreach (NetworkGamer gamer in networkSession.AllGamers.OrderBy(gamer => gamer.Id))
            {
                isAttacking = !isAttacking;

                gamer.Tag = new NetworkPlayerProfile(ScreenManager.Game.Content, gamer.Id, gamer.Gamertag,
                                                     isAttacking, ScreenManager.GraphicsDevice);
            }

            Program.isAttackingTeam = !Program.isAttackingTeam;
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The title rises and everything fades with the transition, as in MenuScreen.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Color titleColor = Color.White * TransitionAlpha;

            string title = Resources.Lobby;
            Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.TitleSafeArea.Top + 10 - transitionOffset * 100);
            Vector2 titleOrigin = new Vector2(font.MeasureString(title).X / 2, 0);

            spriteBatch.Begin();

            spriteBatch.DrawString(font, title, titlePosition + new Vector2(1, 1), Color.DarkGray * TransitionAlpha, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, title, titlePosition, titleColor, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);

            // One line per gamer from y 175: ready mark, gamertag and the host's suffix. The
            // local gamer is drawn in yellow.
            Vector2 position = new Vector2(viewport.Width / 4, 175);

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                string text = (gamer.IsReady ? "[X] " : "[  ] ") + gamer.Gamertag;

                if (gamer.IsHost)
                    text += " " + string.Format(Resources.HostSuffix, gamer.Gamertag);

                Color color = (gamer.IsLocal ? Color.Yellow : Color.White) * TransitionAlpha;

                spriteBatch.DrawString(font, text, position, color);

                position.Y += font.LineSpacing;
            }

            spriteBatch.End();
        }


        #endregion
    }
}
