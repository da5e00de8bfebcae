/*
 * Loads models built by the content pipeline through Game1's content manager, after one frame so
 * that the device exists, and checks what they carry. The terrain test reads the source BMP
 * straight from the source tree, which SourceDirectory finds. It compares red channel values with
 * HeightMapInfo.GetHeight and then checks known house positions against the ground. The other
 * tests draw a triangle and the sky to check depth, step a soldier through two clips while
 * inspecting its bounding spheres, and check the effect and texture on vegetation meshes.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelteLio;
using Xunit;

namespace PelteLio.Tests
{
    /// <summary>
    /// The models built by the project's own pipeline extension, loaded through the game's content
    /// manager: terrain with its height data, the sky, the skinned soldiers and their spheres.
    /// </summary>
    public class ContentModelTests
    {
        [Fact]
        public void TerrainCarriesTheHeightsOfItsHeightmap()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();

                Model terrain = game.Content.Load<Model>("Maps/Valley/valleyHeightMap");
                // Assert.IsType fails unless Tag is exactly HeightMapInfo, and returns it typed.
                HeightMapInfo info = Assert.IsType<HeightMapInfo>(terrain.Tag);

                // Pixel (x, y) of the heightmap lies at (-6400 + 100 x, -6400 + 100 y), its red
                // channel giving the height (red / 255 - 1) * 1000.
                byte[] bmp = File.ReadAllBytes(Path.Combine(SourceDirectory(), "Content/Maps/Valley/valleyHeightMap.bmp"));
                int width = BitConverter.ToInt32(bmp, 18);
                int rows = BitConverter.ToInt32(bmp, 22);
                Assert.Equal(129, width);
                // 24-bit rows are padded to a multiple of 4 bytes: 129 * 3 = 387, rounded up to
                // 390.
                int stride = (width * 3 + 3) & ~3;
                foreach (Point p in new[] { new Point(40, 71), new Point(64, 64), new Point(20, 100), new Point(127, 3) })
                {
                    // BMP rows are stored bottom-up, hence rows - 1 - p.Y. Pixels are stored blue,
                    // green, red, hence + 2 for red.
                    byte red = bmp[BitConverter.ToInt32(bmp, 10) + (rows - 1 - p.Y) * stride + p.X * 3 + 2];
                    float height;
                    // For example, p = (64, 64) maps to world (0, 0), and red 255 should give
                    // height 0, red 0 height -1000.
                    info.GetHeight(new Vector3(-6400 + 100 * p.X, 0, -6400 + 100 * p.Y), out height);
                    Assert.Equal((red / 255f - 1) * 1000, height, 2);
                }

                // The hand-placed Valley houses stand on the ground, above the water at -300.
                foreach (Vector3 house in new[] { new Vector3(-500, -150, 800), new Vector3(-500, -215, -110),
                    new Vector3(1100, -180, 500), new Vector3(1100, -170, -150), new Vector3(300, -140, -800) })
                {
                    float ground;
                    info.GetHeight(house, out ground);
                    // The ground must be no higher than the house and at most 25 below it, clamped
                    // at the water level. For a house at -215 the range is -240 to -215.
                    Assert.InRange(ground, Math.Max(house.Y - 25, -300), house.Y);
                }
            }
        }

        [Fact]
        public void SkyDrawsBehindEverything()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();
                GraphicsDevice device = game.GraphicsDevice;
                Sky sky = game.Content.Load<Sky>("Maps/CommonResources/sky");
                Matrix view = Matrix.CreateLookAt(new Vector3(50, -200, 70), new Vector3(50, -200, 0), Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(1, device.Viewport.AspectRatio, 1, 10000);

                // A white triangle far off in the middle of the view, drawn before the sky.
                device.Clear(Color.Black);
                // The default depth state makes the triangle write depth, which the sky is then
                // tested against.
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullNone;
                BasicEffect effect = new BasicEffect(device);
                effect.View = view;
                effect.Projection = projection;
                effect.CurrentTechnique.Passes[0].Apply();
                // The triangle lies 9070 units in front of the camera, inside the far plane of
                // 10000. It spans the view centre (50, -200), and BasicEffect's defaults draw it
                // white.
                device.DrawUserPrimitives(PrimitiveType.TriangleList, new[] {
                    new VertexPosition(new Vector3(-1000, -1200, -9000)), new VertexPosition(new Vector3(1100, -1200, -9000)),
                    new VertexPosition(new Vector3(50, 800, -9000)) }, 0, 1);

                sky.Draw(view, projection);

                Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
                device.GetBackBufferData(pixels);
                // The centre pixel stays white after the sky is drawn, while the corners take the
                // sky colour.
                Assert.Equal(Color.White, pixels[pixels.Length / 2 + device.PresentationParameters.BackBufferWidth / 2]);
                Assert.Equal(new Color(120, 170, 225), pixels[0]);
                Assert.Equal(new Color(120, 170, 225), pixels[pixels.Length - 1]);
            }
        }

        [Fact]
        public void SoldierAnimatesWithBothClipsAndNamedBones()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();

                SimpleSoldier soldier = new SimpleSoldier(game.Content, Vector3.Zero, Vector3.Forward, "Black");
                Vector3 position = new Vector3(100, -200, 300);
                // Each update advances by 0.3 seconds.
                GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.3));

                // Walking, then standing: both clips exist and play; the walk swings the legs.
                soldier.UpdateSimpleSoldier(gameTime, position, Quaternion.Identity, 1);
                // The walking position of sphere 3 is copied, since Vector3 is a struct, for
                // comparison after the switch to standing.
                Vector3 walkingCalf = soldier.boundingSpheres[3].Center;
                soldier.UpdateSimpleSoldier(gameTime, position, Quaternion.Identity, 2);
                Assert.Equal("Take 002", soldier.clipName);
                // Sphere 3 must move more than 2 units between the two updates.
                Assert.True(Vector3.Distance(walkingCalf, soldier.boundingSpheres[3].Center) > 2);

                // Head sphere above the body sphere, the body at a man's chest height.
                Assert.True(soldier.boundingSpheres.Length >= 2);
                // The offset of the body sphere from the soldier's position must be 40 to 70 units
                // up, with at most 10 units of horizontal offset.
                Vector3 body = soldier.boundingSpheres[1].Center - position;
                Assert.InRange(body.Y, 40, 70);
                Assert.InRange(Math.Abs(body.X) + Math.Abs(body.Z), 0, 10);
                Assert.True(soldier.boundingSpheres[0].Center.Y > soldier.boundingSpheres[1].Center.Y);

                // Skinned and weapon effects are of the types the draw code casts to.
                soldier.DrawSimpleSoldier(Matrix.CreateLookAt(new Vector3(0, 0, 500), position, Vector3.Up),
                    Matrix.CreatePerspectiveFieldOfView(1, 1, 1, 10000));
            }
        }

        [Fact]
        public void TreeGrassAndBarrelModelsCarryTheVegetationEffectWithTheirTexture()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();

                // Every part of every mesh of these five models is checked.
                foreach (string asset in new[] { "Barrels/Barrel", "Trees/Oak_Bald_06", "Trees/Bleech_Bald_01", "Grass/grass_v3", "Grass/grass_v4" })
                    foreach (ModelMesh mesh in game.Content.Load<Model>("Models/" + asset).Meshes)
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            Assert.NotNull(part.Effect.Techniques["NoInstancing"]);
                            Assert.NotNull(part.Effect.Parameters["WindTime"]);
                            Texture2D texture = part.Effect.Parameters["Texture"].GetValueTexture2D();
                            Color[] texels = new Color[texture.Width * texture.Height];
                            // Grass textures must contain at least one fully transparent texel.
                            // Barrel and tree textures must contain none.
                            texture.GetData(texels);

                            // Grass blades are cut out of their texture's magenta.
                            Assert.Equal(asset.StartsWith("Grass"), Array.Exists(texels, c => c.A == 0));
                        }
            }
        }

        /// <summary>
        /// Walks up from the test binary's folder until it reaches the folder that holds
        /// PelteLio.slnx.
        /// </summary>
        static string SourceDirectory()
        {
            string directory = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(directory, "PelteLio.slnx")))
                directory = Path.GetDirectoryName(directory);
            return directory;
        }
    }
}
