using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace PelteLio
{
    /// <summary>
    /// Popup overlay that lists the keyboard and mouse controls and closes on a menu-cancel press,
    /// raising Cancelled first.
    /// </summary>
    class KeyboardControlScreen : GameScreen
    {
        #region Fields

        string title;
        string message;

        Texture2D gradientTexture;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the index of the player who cancelled, which may differ from
        /// ControllingPlayer when that is null.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        public KeyboardControlScreen()
        {
            this.title = Resources.KeyboardControl;
            this.message = "Move: W (up), A (left), S (down), D (right)\nRun: Left shift\nShoot: Left mouse button\nAim/look: Mouse movement\nZoom: Right mouse button\nJump: Space\nPause: Escape (Esc)";

            // Marked as a popup so it is drawn over the screen beneath it rather than replacing
            // it.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // Loaded through the game's shared content manager; this screen never unloads it.
            gradientTexture = content.Load<Texture2D>("Menus/gradient");
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Cancelled
            // event, so it can tell which player triggered it.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the screen.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion

        #region Draw


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darkens the screen behind to at most a third: TransitionAlpha 1 gives 0.333, and the
            // fade grows with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 1f / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            int top = viewport.TitleSafeArea.Top;
            // The background leaves 200 pixels on each side, so a 1280-wide viewport gives an
            // 880-wide panel.
            int bottom = viewport.TitleSafeArea.Bottom;
            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle(viewport.X + 200,
                                                          top,
                                                          viewport.Width - 400,
                                                          bottom - top);

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Text starts at a fixed x of 220, 20 pixels inside the panel's left edge when
            // viewport.X is 0.
            spriteBatch.DrawString(font, title,
                                   new Vector2(220, top + 10),
                                   Color.White, 0, new Vector2(), 1.25f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, message,
                                   new Vector2(220, top + 65),
                                   Color.White, 0, new Vector2(), 0.8f, SpriteEffects.None, 0);

            // Placed 40 pixels above the title-safe bottom.
            spriteBatch.DrawString(font, "Press button B to exit from this screen",
                                   new Vector2(220, bottom - 40),
                                    Color.White, 0, new Vector2(), 0.8f, SpriteEffects.None, 0);

            spriteBatch.End();
        }


        #endregion
    }
}
