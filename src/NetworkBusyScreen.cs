/*
 * Shows a busy message over the darkened screens beneath while an asynchronous network operation
 * runs. Each Update lets the base class advance the transition, then checks the IAsyncResult given
 * to the constructor. Once that result reports completion, it goes to any OperationCompleted
 * handler and the screen starts exiting. Handlers need to be attached before the first Update,
 * because a result that is already complete is reported on that frame.
 */
#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Popup shown while a network operation (finding or joining a session) runs. It polls the
    /// operation's IAsyncResult and raises OperationCompleted once, then exits.
    /// </summary>
    class NetworkBusyScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// A null result is accepted, but then the event is never raised and the screen never exits
        /// by itself.
        /// </summary>
        private IAsyncResult asyncResult;
        private Texture2D gradientTexture;

        #endregion

        #region Events

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        #endregion

        #region Initialization

        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;

            // Being a popup, it does not mark the screens beneath as covered in
            // ScreenManager.Update.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            gradientTexture = content.Load<Texture2D>("Menus/gradient");
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The event is raised only once: ExitScreen sets IsExiting before the next frame.
            if (!IsExiting && asyncResult != null && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            string message = Resources.NetworkBusy;

            // Two thirds of the transition alpha: once fully shown, the screens beneath are
            // darkened to about 0.67 black.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The message sits centred in a gradient panel 32 px larger than the text on each side.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Vertically the margin is 16 px: text measuring 200 by 20 at (300, 250) gives a panel
            // at (268, 234) sized 264 by 52.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64, (int)textSize.Y + 32);

            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }

        #endregion
    }
}
