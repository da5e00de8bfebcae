#region Using statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Shows short messages (gamers joining or leaving, network errors) one after another at the
    /// top of the screen, each for a few seconds, over every screen. LoadingScreen also updates
    /// and draws it from its worker thread, so the queue is locked.
    /// </summary>
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        #region Fields

        SpriteBatch spriteBatch;
        SpriteFont font;

        Queue<string> messages = new Queue<string>();

        /// <summary>
        /// How long the first message in the queue has been shown.
        /// </summary>
        TimeSpan messageTime;

        static readonly TimeSpan messageDuration = TimeSpan.FromSeconds(3);
        static readonly TimeSpan fadeDuration = TimeSpan.FromSeconds(0.25);

        #endregion

        #region Initialization


        public MessageDisplayComponent(Game game)
            : base(game)
        {
            // Drawn after every other component.
            DrawOrder = 1000;
        }


        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts/menufont");
        }


        #endregion

        #region Public Methods


        /// <summary>
        /// Queues a message; the parameters are formatted into it as by string.Format.
        /// </summary>
        public void ShowMessage(string message, params object[] parameters)
        {
            if (parameters != null && parameters.Length > 0)
                message = string.Format(message, parameters);

            lock (messages)
                messages.Enqueue(message);
        }


        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    return;

                messageTime += gameTime.ElapsedGameTime;

                if (messageTime >= messageDuration)
                {
                    messages.Dequeue();
                    messageTime = TimeSpan.Zero;
                }
            }
        }


        public override void Draw(GameTime gameTime)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    return;

                string message = messages.Peek();

                // Fades in at the start and out at the end of its time.
                double fadeTime = Math.Min(messageTime.TotalSeconds, (messageDuration - messageTime).TotalSeconds);
                float alpha = MathHelper.Clamp((float)(fadeTime / fadeDuration.TotalSeconds), 0, 1);

                Viewport viewport = GraphicsDevice.Viewport;
                float scale = 0.8f;
                Vector2 textSize = font.MeasureString(message) * scale;
                Vector2 position = new Vector2((viewport.Width - textSize.X) / 2, viewport.TitleSafeArea.Top + 60);

                spriteBatch.Begin();

                spriteBatch.DrawString(font, message, position + new Vector2(2, 2), Color.Black * alpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, message, position, Color.White * alpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

                spriteBatch.End();
            }
        }


        #endregion
    }
}
