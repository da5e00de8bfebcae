using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    /// <summary>
    /// Shown over the split-screen game when the match is over: the winning team in Assault, the
    /// local players ranked by kills in Deathmatch. Select ends the game, and SplitScreenGame then
    /// takes everyone back to the split-screen lobby.
    /// </summary>
    class EndSplitScreenGame : GameScreen
    {
        #region Fields

        NetworkSession networkSession;
        Viewport viewport;

        /// <summary>
        /// The lines under the title.
        /// </summary>
        List<string> lines = new List<string>();

        #endregion

        #region Initialization

        public EndSplitScreenGame(NetworkSession networkSession, string winningTeam, Viewport viewport)
        {
            this.networkSession = networkSession;
            this.viewport = viewport;

            // winningTeam is only given in Assault; without it the players are ranked.
            if (winningTeam != null)
            {
                lines.Add(winningTeam + " win");
            }
            else
            {
                List<PlayerProfile> players = new List<PlayerProfile>();
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer.IsReady && gamer.Tag is LocalPlayerProfile)
                        players.Add((LocalPlayerProfile)gamer.Tag);
                }

                // CompareTo ranks higher kills first.
                players.Sort();
                for (int i = 0; i < players.Count; i++)
                    lines.Add((i + 1) + ". " + players[i].playerName + ": " + players[i].numberOfKills + " kills");
            }

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) &&
                networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Viewport = viewport;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            Vector2 position = new Vector2(viewport.Width / 2, viewport.Height / 4);
            string title = Resources.EndOfGame;
            spriteBatch.DrawString(font, title, position, color, 0, new Vector2(font.MeasureString(title).X / 2, 0), 1.25f, SpriteEffects.None, 0);
            position.Y += font.LineSpacing * 2;

            foreach (string line in lines)
            {
                spriteBatch.DrawString(font, line, position - new Vector2(font.MeasureString(line).X / 2, 0), color);
                position.Y += font.LineSpacing;
            }

            // Select goes on to the lobby.
            position.Y += font.LineSpacing;
            string hint = Resources.ReturnToLobby;
            spriteBatch.DrawString(font, hint, position - new Vector2(font.MeasureString(hint).X / 2, 0), Color.Yellow * TransitionAlpha);

            spriteBatch.End();
        }

        #endregion
    }
}
