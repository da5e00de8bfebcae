/*
 * Draws the menu backdrop: a forest image stretched over the whole viewport, plus a bottom-left
 * hint bar pairing the A icon with Select and the B icon with Back. LoadContent fills the textures
 * through a content manager that UnloadContent releases, so Draw depends on LoadContent having run
 * first. Update keeps this screen from ever counting as covered, and the image's brightness
 * follows TransitionAlpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace PelteLio
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Created in LoadContent only while still null; every texture below is loaded through it
        /// and released by its Unload.
        /// </summary>
        ContentManager content;
        Texture2D backgroundTexture;
        Texture2D aButtonTexture, bButtonTexture, enterButtonTexture, escapeButtonTexture;
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (content == null) content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Menus/forrest");
            aButtonTexture = content.Load<Texture2D>("Menus/a");
            bButtonTexture = content.Load<Texture2D>("Menus/b");
            enterButtonTexture = content.Load<Texture2D>("Menus/enter");
            escapeButtonTexture = content.Load<Texture2D>("Menus/escape");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void  Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen, so screens stacked above never make the base
            // class treat this backdrop as covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Hint positions come from the title-safe area, so the bar stays inside the part of
            // the screen that some displays do not crop.
            int left = viewport.TitleSafeArea.Left;
            int bottom = viewport.TitleSafeArea.Bottom;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            
            // Fade the background during transitions.
            Color color = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha);

            // TransitionAlpha serves as an equal grey level for all three channels, so the image
            // darkens toward black rather than becoming see-through.
            spriteBatch.Draw(backgroundTexture, fullscreen, color);

            // Each icon sits 42 pixels above the safe bottom, and its label starts 40 pixels to
            // its right: icon at left+10, text at left+50.
            spriteBatch.Draw(aButtonTexture, new Vector2(left + 10, bottom-42), Color.White * TransitionAlpha);
            // The dark grey copy, one pixel right and down, drawn before the white one, forms a
            // drop shadow; neither copy is scaled by TransitionAlpha.
            spriteBatch.DrawString(font, "Select", new Vector2(left + 51, bottom-41), Color.DarkGray, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, "Select", new Vector2(left + 50, bottom-42), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

            spriteBatch.Draw(bButtonTexture, new Vector2(left + 120, bottom-42), Color.White * TransitionAlpha);
            spriteBatch.DrawString(font, "Back", new Vector2(left + 161, bottom-41), Color.DarkGray, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, "Back", new Vector2(left + 160, bottom-42), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

            spriteBatch.End();
        }
    }
}
