#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The sky: a textured cylinder round the camera, read by SkyReader from the sky asset. Drawn
    /// at the far plane, so whatever is drawn before or after it stays in front.
    /// </summary>
    public class Sky
    {
        #region Fields

        public Model model;
        public Texture2D texture;

        /// <summary>
        /// Depth of the sky, just short of the far plane (1) so that it is not clipped.
        /// </summary>
        private const float farDepth = 0.999999f;

        #endregion

        /// <summary>
        /// Draws the sky centred on the camera. It neither writes depth nor culls faces, and it
        /// leaves the default depth and culling states behind.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
            GraphicsDevice graphicsDevice = texture.GraphicsDevice;
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            Matrix world = Matrix.CreateScale(100) * Matrix.CreateTranslation(Matrix.Invert(view).Translation);

            // The projected depth z / w becomes farDepth for every point in front of the camera.
            Matrix skyProjection = projection;
            skyProjection.M33 = -farDepth;
            skyProjection.M43 = 0;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = world;
                    effect.View = view;
                    effect.Projection = skyProjection;
                    effect.Texture = texture;
                    effect.TextureEnabled = true;
                    effect.LightingEnabled = false;
                }
                mesh.Draw();
            }

            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
