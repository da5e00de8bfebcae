#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Popup over a networked match while the local player is dead: who killed them and the
    /// seconds left until the respawn. NetworkGameScreen adds it at each death, calls
    /// Update(GameTime) while the player stays dead and, on the respawn, puts the camera back at
    /// a start position of the mode through GetBackToAssaultGame or GetBackToDeathMatch.
    /// </summary>
    public class SpawnScreen : GameScreen
    {
        #region Fields

        public string killedByName;

        private NetworkSession networkSession;
        private Camera camera;

        /// <summary>
        /// Milliseconds until the respawn, counted down from the profile's spawn time at each
        /// death. The host decides the actual respawn; this is what the player is shown.
        /// </summary>
        private int spawnCountDown;

        #endregion

        #region Initialization

        public SpawnScreen(NetworkSession networkSession, Camera camera)
        {
            this.networkSession = networkSession;
            this.camera = camera;

            IsPopup = true;
        }

        /// <summary>
        /// Runs each time NetworkGameScreen adds the screen, so the countdown restarts per death.
        /// </summary>
        public override void LoadContent()
        {
            spawnCountDown = GetLocalProfile().spawnCountDown;
        }

        #endregion

        #region Update and Draw

        public void Update(GameTime gameTime)
        {
            spawnCountDown = Math.Max(spawnCountDown - gameTime.ElapsedGameTime.Milliseconds, 0);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.FadeBackBufferToBlack(0.5f);

            string title = Resources.Respawn;
            string text = "You were killed by " + killedByName;
            // Whole seconds, rounded down as in SplitScreenGame.
            string text2 = "Respawn in " + spawnCountDown / 1000 + " seconds";

            Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.TitleSafeArea.Top + 10);
            Vector2 center = new Vector2(viewport.Width / 2, viewport.Height / 2);
            Color textColor = new Color(200, 0, 0) * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, title, titlePosition, Color.White * TransitionAlpha, 0,
                                   new Vector2(font.MeasureString(title).X / 2, 0), 1.25f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, center, textColor, 0, font.MeasureString(text) / 2, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text2, center + new Vector2(0, 40), textColor, 0, font.MeasureString(text2) / 2, 1, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        #endregion

        #region Respawn

        public void GetBackToAssaultGame()
        {
            NetworkPlayerProfile localProfile = GetLocalProfile();

            camera.cameraPosition = localProfile.getAssaultStartPosition();
            FaceStartDirection(localProfile);
        }

        public void GetBackToDeathMatch()
        {
            NetworkPlayerProfile localProfile = GetLocalProfile();

            camera.cameraPosition = localProfile.getDeathMatchStartPosition();
            FaceStartDirection(localProfile);
        }

        /// <summary>
        /// As SplitScreenGame's respawn: looking level, attackers facing +Z with the model turned
        /// 180 degrees, defenders facing -Z.
        /// </summary>
        private void FaceStartDirection(NetworkPlayerProfile localProfile)
        {
            camera.cameraLookUpDown = new Vector3(0, 0, 0);

            if (localProfile.isAttacking)
            {
                camera.cameraDirection = new Vector3(0, 0, 1);
                camera.playerModel.rotationMatrix = Matrix.Identity * Matrix.CreateRotationY(MathHelper.ToRadians(180));
            }
            else
            {
                camera.cameraDirection = new Vector3(0, 0, -1);
                camera.playerModel.rotationMatrix = Matrix.Identity;
            }
        }

        private NetworkPlayerProfile GetLocalProfile()
        {
            return networkSession.LocalGamers[0].Tag as NetworkPlayerProfile;
        }

        #endregion
    }
}
