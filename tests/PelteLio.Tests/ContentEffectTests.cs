/*
 * Each test starts a Game1 and runs one frame so that the graphics device and content manager
 * exist, then loads an effect from content and sets its parameters. It draws a quad or the water
 * and reads the back buffer back. It then checks single pixels, either against texture data or
 * against black. Draw is the shared path for quads, and AssertColor allows small differences per
 * channel. Pixel indices are written for a 1280 by 720 back buffer: index y * 1280 + x, so 360 *
 * 1280 + 640 is the screen centre.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    /// <summary>
    /// The effects that GlslEffectProcessor packs from GLSL: loaded from the game's content, given
    /// their parameters as the game sets them, and drawn.
    /// </summary>
    public class ContentEffectTests
    {
        // A 200 by 200 square at y = 0 seen from 10 units above fills the screen.
        static readonly Matrix view = Matrix.CreateLookAt(new Vector3(0, 10, 0), Vector3.Zero, Vector3.Forward);

        /// <summary>
        /// Clears to black, draws a four-vertex triangle strip (two triangles) once per pass of the
        /// current technique, and returns the whole back buffer. vertices must hold exactly four
        /// vertices in the layout of declaration.
        /// </summary>
        static Color[] Draw(GraphicsDevice device, Effect effect, VertexDeclaration declaration, float[] vertices)
        {
            device.Clear(Color.Black);
            // With culling off, the winding of the two strip triangles does not decide whether the
            // quad is seen from above or below.
            device.RasterizerState = RasterizerState.CullNone;
            using (VertexBuffer buffer = new VertexBuffer(device, declaration, 4, BufferUsage.None))
            {
                buffer.SetData(vertices);
                device.SetVertexBuffer(buffer);
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                }
            }
            // Row-major copy: pixel (x, y) is at y * width + x.
            Color[] screen = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(screen);
            return screen;
        }

        /// <summary>
        /// Each of R, G and B may differ by up to 8; alpha is not compared.
        /// </summary>
        static void AssertColor(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) <= 8 && Math.Abs(expected.G - actual.G) <= 8 && Math.Abs(expected.B - actual.B) <= 8,
                "expected " + expected + ", drawn " + actual);
        }

        [Fact]
        public void TerrainDrawsTheTextureItsVertexWeightsChoose()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                GraphicsDevice device = game.GraphicsDevice;
                Effect effect = game.Content.Load<Effect>("Effects/TerrainEffect");
                Texture2D grass = game.Content.Load<Texture2D>("Textures/grass");

                // As IMap.DrawTerrain sets it.
                effect.CurrentTechnique = effect.Techniques["MultiTextured"];
                effect.Parameters["xView"].SetValue(view);
                // Near 1 and far 100 keep the square, 10 units away, inside the view volume.
                effect.Parameters["xProjection"].SetValue(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 100));
                effect.Parameters["xWorld"].SetValue(Matrix.Identity);
                effect.Parameters["xTexture0"].SetValue(game.Content.Load<Texture2D>("Textures/road"));
                effect.Parameters["xTexture1"].SetValue(game.Content.Load<Texture2D>("Textures/sandRefraction"));
                effect.Parameters["xTexture2"].SetValue(grass);
                effect.Parameters["xTexture3"].SetValue(game.Content.Load<Texture2D>("Textures/rock"));
                effect.Parameters["xLightDirection"].SetValue(new Vector3(0.25f, -1, -0.25f));
                effect.Parameters["xAmbient"].SetValue(0.1f);

                // Position, normal up, uv, weights all on grass (the third texture).
                VertexDeclaration declaration = new VertexDeclaration(
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                    new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                    new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1));
                // 12 floats per vertex match the 48-byte declaration: position 3, normal 3, uv 2,
                // weights 4.
                float[] vertices = new float[48];
                for (int i = 0; i < 4; i++)
                    new float[] { i % 2 * 200 - 100, 0, i / 2 * 200 - 100, 0, 1, 0, i % 2, i / 2, 0, 0, 1, 0 }.CopyTo(vertices, i * 12);

                Color[] screen = Draw(device, effect, declaration, vertices);

                Color[] texel = new Color[1];
                // The centre pixel is compared with the grass texture's top-left texel.
                grass.GetData(0, new Rectangle(0, 0, 1, 1), texel, 0, 1);
                AssertColor(texel[0], screen[360 * 1280 + 640]);
            }
        }

        [Fact]
        public void WaterDrawsTheSandBelowInItsColour()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                GraphicsDevice device = game.GraphicsDevice;
                // The water plane lies at y = -300.
                Water water = new Water(game.Content, device, new Vector3(0, -300, 0));
                // A grid wider than it is deep is built again before drawing.
                water.Width = 9;
                water.Height = 5;
                // Initialize must follow the size change for the 9 by 5 grid to be used.
                water.Initialize();
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 1000);

                device.Clear(Color.Black);
                GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.016));
                water.Update(gameTime);
                // The camera is 100 units above the water, looking straight down with Forward as
                // its up vector.
                water.Draw(gameTime, new Vector3(0, -200, 0), Matrix.CreateLookAt(new Vector3(0, -200, 0), new Vector3(0, -300, 0), Vector3.Forward) * projection);
                Color[] screen = new Color[1280 * 720];
                device.GetBackBufferData(screen);

                // Seen from straight above: the refracted sand tinted by WaterColor, no sun glint.
                Color[] sand = new Color[1];
                // refractionMap is read after Draw, which fills it. Its top-left texel stands for
                // the sand.
                water.refractionMap.GetData(0, new Rectangle(0, 0, 1, 1), sand, 0, 1);
                // The expected colour is the sand scaled by WaterColor, converted back to a Color.
                AssertColor(new Color(sand[0].ToVector4() * water.WaterColor), screen[360 * 1280 + 640]);
            }
        }

        [Fact]
        public void GrassSwaysOnlyWithWindTime()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                GraphicsDevice device = game.GraphicsDevice;
                Effect effect = game.Content.Load<Effect>("Effects/Vegetation");

                // As IMap.DrawGrass sets it; the model processor sets the texture.
                effect.CurrentTechnique = effect.Techniques["NoInstancing"];
                // The camera is 20 units in front of the blade at its middle height, looking along
                // -Z.
                effect.Parameters["View"].SetValue(Matrix.CreateLookAt(new Vector3(0, 4, 20), new Vector3(0, 4, 0), Vector3.Up));
                effect.Parameters["Projection"].SetValue(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 100));
                effect.Parameters["World"].SetValue(Matrix.Identity);
                effect.Parameters["Texture"].SetValue(game.Content.Load<Texture2D>("Textures/grass"));

                // A blade 2 wide and 8 high standing on the origin.
                float[] blade = new float[32];
                for (int i = 0; i < 4; i++)
                    new float[] { i % 2 * 2 - 1, i / 2 * 8, 0, 0, 0, 1, i % 2, i / 2 }.CopyTo(blade, i * 8);

                effect.Parameters["WindTime"].SetValue(0f);
                Color[] still = Draw(device, effect, VertexPositionNormalTexture.VertexDeclaration, blade);
                // Only WindTime changes between the two draws, so any difference in the pixels
                // comes from it.
                effect.Parameters["WindTime"].SetValue(0.25f);
                Color[] swaying = Draw(device, effect, VertexPositionNormalTexture.VertexDeclaration, blade);

                // Row 200 is 7.7 units up the blade, which spans columns 597 to 683 when still; the
                // wind pushes it about 50 pixels to the right.
                int row = 200 * 1280;
                Assert.NotEqual(Color.Black, still[row + 610]);
                // Column 610 is covered when the blade is still and empty once it sways. Column
                // 700 is the reverse, which shows the blade moved right rather than vanished.
                Assert.Equal(Color.Black, swaying[row + 610]);
                Assert.NotEqual(Color.Black, swaying[row + 700]);
            }
        }
    }
}
