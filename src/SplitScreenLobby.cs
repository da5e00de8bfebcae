using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    /// <summary>
    /// Lobby of the split-screen game: lists the local gamers of the session and who is ready.
    /// Each player toggles ready with his own controller's select (the keyboard counts for every
    /// player); when everyone is ready the game starts. Back leaves the session for the main menu.
    /// </summary>
    class SplitScreenLobby : GameScreen
    {
        #region Fields

        NetworkSession networkSession;

        #endregion

        #region Initialization

        public SplitScreenLobby(NetworkSession networkSession)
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

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                networkSession.Dispose();
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
                return;
            }

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (input.IsMenuSelect(gamer.SignedInGamer.PlayerIndex, out playerIndex))
                    gamer.IsReady = !gamer.IsReady;
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsExiting || networkSession.IsDisposed)
                return;

            networkSession.Update();

            // SplitScreenGame counts the ready gamers when it is built, so the game starts first
            // and is built after.
            if (networkSession.SessionState == NetworkSessionState.Lobby && networkSession.IsEveryoneReady)
            {
                networkSession.StartGame();
                LoadingScreen.Load(ScreenManager, true, null, new SplitScreenGame(networkSession));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Slides in from the left and off to the right, as the menus do.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            float slide = ScreenState == ScreenState.TransitionOn ? -transitionOffset * 256 : transitionOffset * 512;

            spriteBatch.Begin();

            string title = Resources.SplitScreenGame;
            Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.TitleSafeArea.Top + 10 - transitionOffset * 100);
            Vector2 titleOrigin = new Vector2(font.MeasureString(title).X / 2, 0);
            spriteBatch.DrawString(font, title, titlePosition + new Vector2(1, 1), Color.DarkGray * TransitionAlpha, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, title, titlePosition, Color.White * TransitionAlpha, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);

            // One line per local gamer; a ready gamer is named in yellow with "Ready" after.
            Vector2 position = new Vector2(0, 175);
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                string text = gamer.Gamertag;
                Color color = Color.White;
                if (gamer.IsReady)
                {
                    text += " - Ready";
                    color = Color.Yellow;
                }

                position.X = viewport.Width / 2 - font.MeasureString(text).X / 2 + slide;
                spriteBatch.DrawString(font, text, position, color * TransitionAlpha);
                position.Y += font.LineSpacing;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
