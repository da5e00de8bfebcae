/*
 * Popup over a networked match once it is over, showing the winning team or the players ranked by
 * kills. Only the host's select ends the game, and only while the session is Playing. Every
 * program, host or not, watches in Update for the session to reach Lobby and then loads the lobby
 * over a background screen. Draw rebuilds the ranking each frame from the gamers' PlayerProfile
 * tags, so it follows the session's current gamers.
 */
#region Using statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Popup over a finished networked match: the winning team (Assault) or the players ranked by
    /// kills (Deathmatch). The host's select ends the game, which brings the session back to the
    /// lobby; every program then loads the lobby.
    /// </summary>
    class EndGameScreen : GameScreen
    {
        #region Fields

        private NetworkSession networkSession;

        /// <summary>
        /// "Attackers" or "Defenders" in Assault; null in Deathmatch.
        /// </summary>
        private string winningTeam;

        #endregion

        #region Initialization

        /// <summary>
        /// winningTeam is given only in Assault; the other constructor leaves it null, which makes
        /// Draw rank the players instead.
        /// </summary>
        public EndGameScreen(NetworkSession networkSession, string winningTeam)
            : this(networkSession)
        {
            this.winningTeam = winningTeam;
        }

        public EndGameScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;

            // As a popup it leaves the match screen beneath still drawing.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // The Playing check makes a select after the game has ended do nothing.
            if (networkSession.IsHost && input.IsMenuSelect(ControllingPlayer, out playerIndex) &&
                networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Skipped once this screen is exiting, so the load is not started again during its
            // transition off.
            if (!IsExiting && networkSession.SessionState == NetworkSessionState.Lobby)
            {
                LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LobbyScreen(networkSession));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The fade follows the transition up to two thirds black: TransitionAlpha 1 gives
            // 0.667, and 0.5 gives 0.333.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            List<string> lines = new List<string>();

            if (winningTeam != null)
            {
                lines.Add(winningTeam + " win");
            }
            else
            {
                // CompareTo sorts the most kills first.
                List<PlayerProfile> players = new List<PlayerProfile>();
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    PlayerProfile player = gamer.Tag as PlayerProfile;
                    if (player != null)
                        players.Add(player);
                }
                // Only gamers whose Tag is a PlayerProfile were collected, so gamers without one
                // are not ranked.
                players.Sort();

                for (int i = 0; i < players.Count; i++)
                    lines.Add((i + 1) + ". " + players[i].playerName + ": " + players[i].numberOfKills + " kills");
            }

            string title = Resources.EndOfGame;
            Vector2 position = new Vector2(viewport.Width / 2, viewport.TitleSafeArea.Top + 10);
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            // An origin of half the string's width centres each line on position.X; the title is
            // drawn at 1.25 scale.
            spriteBatch.DrawString(font, title, position, color, 0, new Vector2(font.MeasureString(title).X / 2, 0), 1.25f, SpriteEffects.None, 0);

            // The lines start at a fixed 175 pixels down, whatever the viewport's height.
            position.Y = 175;
            foreach (string line in lines)
            {
                spriteBatch.DrawString(font, line, position, color, 0, new Vector2(font.MeasureString(line).X / 2, 0), 1, SpriteEffects.None, 0);
                position.Y += font.LineSpacing;
            }

            // Only the host can take everyone back to the lobby.
            if (networkSession.IsHost)
            {
                string text = Resources.ReturnToLobby;
                // Leaves one empty line between the list and the hint.
                position.Y += font.LineSpacing;
                spriteBatch.DrawString(font, text, position, Color.Yellow * TransitionAlpha, 0, new Vector2(font.MeasureString(text).X / 2, 0), 1, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
