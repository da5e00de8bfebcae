/*
 * Tests for the game world: height map sampling, tree draw order, particle emission, the cube
 * primitive, building collision, the camera, bullet hits and sound lifetime. Most tests build a
 * live Game1 through StartGame so a graphics device and content manager exist, and map tests add
 * Hills through LoadHills. Some tests set static state first (Tree.cameraPosition,
 * Program.gameMode, SoundFlag). Two private lists, "vertices" and "bullets", are reached by
 * reflection so tests can read or feed them. Drawing checks clear the back buffer to black, draw,
 * then read pixels back through DrawnCentre or DrawnArea.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Audio3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelteLio;
using Primitives3D;
using Xunit;

namespace PelteLio.Tests
{
    public class WorldTests
    {
        /// <summary>
        /// Running one frame makes the device and content usable; the caller owns the game and
        /// disposes it with using.
        /// </summary>
        private static Game1 StartGame()
        {
            Game1 game = new Game1();
            game.RunOneFrame();
            return game;
        }

        /// <summary>
        /// Program.gameMode is static, so it is set before Hills is built and stays set for any
        /// later test.
        /// </summary>
        private static Hills LoadHills(Game1 game)
        {
            Program.gameMode = GameMode.ASSAULT;
            return new Hills(game.Content, game.GraphicsDevice);
        }

        [Fact]
        public void HeightMapInterpolatesBetweenSamplesAndEndsAtTheEdge()
        {
            // 3 x 3 samples, 100 apart, centred: x and z run from -100 to 100.
            float[,] heights = { { 0, 0, 0 }, { 0, 40, 80 }, { 0, 0, 0 } };
            // Only heights are checked, so every normal is Up just to fill the array the
            // constructor takes.
            Vector3[,] normals = new Vector3[3, 3];
            for (int x = 0; x < 3; x++)
                for (int z = 0; z < 3; z++)
                    normals[x, z] = Vector3.Up;
            // Heights are indexed [x, z], with spacing 100. At x -50 the point is halfway between
            // heights[0,1] = 0 and heights[1,1] = 40, giving 20. At z 50 it is halfway between
            // heights[1,1] = 40 and heights[1,2] = 80, giving 60. The Y of the query point, 500 in
            // the first call, does not matter.
            HeightMapInfo info = new HeightMapInfo(heights, normals, 100);

            float height;
            info.GetHeight(new Vector3(0, 500, 0), out height);
            Assert.Equal(40, height, 3);
            info.GetHeight(new Vector3(-50, 0, 0), out height);
            Assert.Equal(20, height, 3);
            info.GetHeight(new Vector3(0, 0, 50), out height);
            Assert.Equal(60, height, 3);

            // 99 and -99 lie inside. 101 is past the last sample, and exactly -100 on the first
            // sample row is also expected to count as off the map.
            Assert.True(info.IsOnHeightmap(new Vector3(99, 0, -99)));
            Assert.False(info.IsOnHeightmap(new Vector3(101, 0, 0)));
            Assert.False(info.IsOnHeightmap(new Vector3(0, 0, -100)));
        }

        [Fact]
        public void TreesSortBackToFrontFromTheCamera()
        {
            // Seen from the origin the distances are 100 for near, 400 for middle and 900 for far,
            // so back to front is far, middle, near.
            Tree near = new Tree(new Vector3(100, 0, 0), Vector3.Zero, 15f);
            Tree far = new Tree(new Vector3(0, 0, -900), Vector3.Zero, 15f);
            Tree middle = new Tree(new Vector3(-400, 0, 0), Vector3.Zero, 15f);
            Tree[] trees = { near, far, middle };

            // The trees compare through the static Tree.cameraPosition, so it has to be set before
            // each sort.
            Tree.cameraPosition = Vector3.Zero;
            Array.Sort(trees);
            Assert.Equal(new[] { far, middle, near }, trees);

            // From z -1000 the distances become about 1077 for middle, about 1005 for near and 100
            // for far, which reverses the order of near and far.
            Tree.cameraPosition = new Vector3(0, 0, -1000);
            Array.Sort(trees);
            Assert.Equal(new[] { middle, near, far }, trees);
        }

        [Fact]
        public void EmitterAddsParticlesAtASteadyRateWhateverTheFrameRate()
        {
            using (Game1 game = StartGame())
            {
                // Each pass covers one second of game time, first in 60 short frames and then in 7
                // long ones.
                foreach (int framesPerSecond in new[] { 60, 7 })
                {
                    // Each pass gets a new particle system, so its count starts at zero.
                    BloodParticles particles = new BloodParticles(game.Content, game.GraphicsDevice);
                    ParticleEmitter emitter = new ParticleEmitter(particles, 20, Vector3.Zero);
                    TimeSpan frame = TimeSpan.FromSeconds(1.0 / framesPerSecond);
                    TimeSpan total = TimeSpan.Zero;

                    // total accumulates so each GameTime carries matching total and elapsed time.
                    // The emitter position moves 10 along x each frame.
                    for (int i = 1; i <= framesPerSecond; i++)
                    {
                        total += frame;
                        emitter.Update(new GameTime(total, frame), new Vector3(i * 10, 0, 0));
                    }

                    // After one second with 20 given to the emitter, either frame rate must give
                    // 19 or 20 particles, leaving room for one lost to rounding.
                    Assert.InRange(particles.ParticleCount, 19, 20);

                    // Drawing ages them; past their life they are gone.
                    particles.DrawBloodEffect(new GameTime(total, TimeSpan.FromSeconds(2)), Matrix.Identity, Matrix.Identity);
                    Assert.Equal(0, particles.ParticleCount);
                }
            }
        }

        [Fact]
        public void CubeHasFourCornersPerFaceAndDrawsOnlyItsBuildingType()
        {
            using (Game1 game = StartGame())
            {
                GraphicsDevice device = game.GraphicsDevice;
                CubePrimitive cube = new CubePrimitive(device, new Vector3(-10), new Vector3(10), 1f);
                // 6 faces of 4 corners give 24 vertices; 6 faces of 2 triangles of 3 indices give
                // 36.
                Assert.Equal(24, cube.VertexCount);
                Assert.Equal(36, cube.IndexCount);

                // The four corners of a face share its normal, so the face is lit evenly.
                List<VertexPositionNormalTexture> vertices = (List<VertexPositionNormalTexture>)typeof(GeometricPrimitive)
                    .GetField("vertices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cube);
                // corner / 4 * 4 is the first corner of the same face; for example corner 13 is
                // compared with corner 12.
                for (int corner = 0; corner < 24; corner++)
                    Assert.Equal(vertices[corner / 4 * 4].Normal, vertices[corner].Normal);

                // A 1x1 white texture makes any drawn cube pixel differ from the black clear
                // colour.
                Texture2D white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
                // The eye is at z 100 looking at the origin, so a cube drawn at the origin covers
                // the screen centre.
                Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 100), Vector3.Zero, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 1000);

                // The cube in front of the camera belongs to a BaseHouse; the Barack is elsewhere.
                List<Building> buildings = new List<Building>
                {
                    new Barack(new Vector3(5000, 0, 0), Vector3.Zero, 1f),
                    new BaseHouse(Vector3.Zero, Vector3.Zero, 1f),
                };

                // The centre stays black for the Barack type and for BaseHouse with count 1. It is
                // lit only for BaseHouse with count 2.
                Assert.Equal(Color.Black, DrawnCentre(device, cube, buildings, "Barack", 2, view, projection, white));
                Assert.Equal(Color.Black, DrawnCentre(device, cube, buildings, "BaseHouse", 1, view, projection, white));
                Assert.NotEqual(Color.Black, DrawnCentre(device, cube, buildings, "BaseHouse", 2, view, projection, white));
            }
        }

        /// <summary>
        /// Clears to black and sets opaque blending, default depth and counter-clockwise culling,
        /// so state left by earlier draws cannot change the result. It then draws and returns the
        /// centre pixel. With an 800x480 buffer, pixels.Length / 2 is 192000, the start of row 240,
        /// and adding 400 gives column 400.
        /// </summary>
        private static Color DrawnCentre(GraphicsDevice device, CubePrimitive cube, List<Building> buildings, string typeName,
                                         int count, Matrix view, Matrix projection, Texture2D texture)
        {
            device.Clear(Color.Black);
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
            cube.DrawTextureVerts(buildings, typeName, count, view, projection, texture);

            Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            return pixels[pixels.Length / 2 + device.PresentationParameters.BackBufferWidth / 2];
        }

        [Fact]
        public void MapBuildingsGiveTheirFloorRoofAndNearestWall()
        {
            using (Game1 game = StartGame())
            {
                Hills hills = LoadHills(game);
                // buildings[0] is a base house: floor top at its origin, roof 150 to 200 above.
                Vector3 house = hills.buildings[0].world.Translation;

                // The probe box runs from 80 below the eye up to the eye. At +80 its bottom sits
                // on the floor top, and at +250 it spans 170 to 250, overlapping the roof. At
                // (180, -40, 360) it meets the stairs, and 1000 along z it meets nothing.
                Assert.Equal("floor", CollisionAt(hills, house + new Vector3(0, 80, 0)).name);
                Assert.Equal("roof", CollisionAt(hills, house + new Vector3(0, 250, 0)).name);
                Assert.Equal("floor", CollisionAt(hills, house + new Vector3(180, -40, 360)).name); // stairs
                Assert.Equal("none", CollisionAt(hills, house + new Vector3(0, 80, 1000)).name);

                // From inside, looking out through the left wall (its inner face at z 290).
                float? distance = hills.CollisionWithBuildings(new Ray(house + new Vector3(0, 80, 0), Vector3.Backward));
                Assert.Equal(290, distance.Value, 2);
                // A ray from high above, pointing up, meets nothing. The result is float.MaxValue,
                // not null, so .Value is safe here.
                Assert.Equal(float.MaxValue, hills.CollisionWithBuildings(new Ray(house + new Vector3(0, 5000, 0), Vector3.Up)).Value);

                // Turned a quarter or half turn, every kind of building keeps boxes whose Min is
                // below their Max, and the turned base house still gives its floor and stairs.
                foreach (float turn in new[] { MathHelper.PiOver2, MathHelper.Pi })
                    foreach (Building turned in new Building[] { new Barack(house, new Vector3(0, turn, 0), 1f), new BaseHouse(house, new Vector3(0, turn, 0), 1f),
                                                                 new CrossWalls(house, new Vector3(0, turn, 0), 1f), new FortrestBuilding(house, new Vector3(0, turn, 0), 1f),
                                                                 new House(house, new Vector3(0, turn, 0), 1f) })
                        foreach (CustomBoundingBox box in turned.boundingBoxesList)
                            Assert.True(Vector3.Min(box.boundingBox.Min, box.boundingBox.Max) == box.boundingBox.Min, turned.GetType().Name);
                // A half turn about Y maps (x, z) to (-x, -z), so the stairs probe moves from
                // (180, 360) to (-180, -360).
                hills.buildings[0] = new BaseHouse(house, new Vector3(0, MathHelper.Pi, 0), 1f);
                Assert.Equal("floor", CollisionAt(hills, house + new Vector3(0, 80, 0)).name);
                Assert.Equal("floor", CollisionAt(hills, house + new Vector3(-180, -40, -360)).name);
            }
        }

        /// <summary>
        /// The map's answer for a player whose eye is at position (the box Camera uses).
        /// </summary>
        private static CustomBoundingBox CollisionAt(IMap map, Vector3 eye)
        {
            // The box is 20 wide and deep and 80 tall, with the eye at its top.
            return map.CollisionWithBuildings(new BoundingBox(eye - new Vector3(10, 80, 10), eye + new Vector3(10, 0, 10)));
        }

        [Fact]
        public void CameraStaysOnTheTerrainAndAWallPushesItBack()
        {
            using (Game1 game = StartGame())
            {
                Hills hills = LoadHills(game);
                // One fixed 1/60 s step is used for every PlayerInput call.
                GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1.0 / 60));
                Camera camera = new Camera(game.Content, new Vector3(-4000, 0, -5000), Vector3.Forward, Vector3.Up, game.GraphicsDevice);

                // In the open the eye is 80 over the ground.
                Assert.Equal("none", CollisionAt(hills, new Vector3(-4000, 0, -5000)).name);
                // In the open, PlayerInput sets the eye to the ground height under it plus 80.
                camera.PlayerInput(gameTime, hills, PlayerIndex.One);
                float ground;
                hills.heightMapInfo.GetHeight(camera.cameraPosition, out ground);
                Assert.Equal(ground + 80, camera.cameraPosition.Y, 2);

                // Past the map's edge it goes back to where it was.
                Vector3 onMap = camera.cameraPosition;
                // x -7000 lies off the map, and the input step must put the camera back at onMap.
                camera.cameraPosition = new Vector3(-7000, onMap.Y, -5000);
                camera.PlayerInput(gameTime, hills, PlayerIndex.One);
                Assert.Equal(onMap, camera.cameraPosition);

                // A step from inside the house into its left wall is turned back.
                Vector3 house = hills.buildings[0].world.Translation;
                // The previous position is 20 short of the inner wall face at z 290, and the new
                // one at 295 is past it. The expected result is inside shifted by +1 in x and -1
                // in z.
                Vector3 inside = house + new Vector3(0, 80, 270);
                camera.previousCameraPosition = inside;
                camera.cameraPosition = house + new Vector3(0, 80, 295);
                camera.PlayerInput(gameTime, hills, PlayerIndex.One);
                Assert.Equal(inside + new Vector3(1, 0, -1), camera.cameraPosition);

                // Turned around, the camera still has its weapon in the same place in the view.
                Rectangle[] weapon = new Rectangle[2];
                // Both directions are drawn into a freshly cleared buffer. CreateLookAt rebuilds
                // the view after each direction change.
                foreach (int turned in new[] { 0, 1 })
                {
                    camera.cameraDirection = turned == 0 ? Vector3.Forward : Vector3.Backward;
                    camera.CreateLookAt();
                    GraphicsDevice device = game.GraphicsDevice;
                    device.Clear(Color.Black);
                    device.DepthStencilState = DepthStencilState.Default;
                    device.RasterizerState = RasterizerState.CullCounterClockwise;
                    camera.DrawPlayerWeapon();
                    weapon[turned] = DrawnArea(device);
                }
                // The weapon must show. Its left, top and right edges may differ by at most 2
                // pixels between the two directions; the bottom is not compared.
                Assert.False(weapon[0].IsEmpty);
                Assert.InRange(weapon[1].Left, weapon[0].Left - 2, weapon[0].Left + 2);
                Assert.InRange(weapon[1].Top, weapon[0].Top - 2, weapon[0].Top + 2);
                Assert.InRange(weapon[1].Right, weapon[0].Right - 2, weapon[0].Right + 2);
            }
        }

        /// <summary>
        /// The smallest rectangle holding every pixel of the back buffer that is not black.
        /// </summary>
        private static Rectangle DrawnArea(GraphicsDevice device)
        {
            // Pixels are row-major, so i % width is the column and i / width the row. right and
            // bottom are one past the last lit pixel. A single lit pixel at row 3, column 5 gives
            // (5, 3, 1, 1). If every pixel is black, right stays -1 and Rectangle.Empty is
            // returned.
            int width = device.PresentationParameters.BackBufferWidth;
            Color[] pixels = new Color[width * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i] == Color.Black)
                    continue;
                left = Math.Min(left, i % width);
                right = Math.Max(right, i % width + 1);
                top = Math.Min(top, i / width);
                bottom = Math.Max(bottom, i / width + 1);
            }
            return right < 0 ? Rectangle.Empty : new Rectangle(left, top, right - left, bottom - top);
        }

        [Fact]
        public void BulletHitsASoldierUnlessABuildingIsNearer()
        {
            using (Game1 game = StartGame())
            {
                Hills hills = LoadHills(game);
                Vector3 house = hills.buildings[0].world.Translation;
                PlayerProfile player = new PlayerProfile(game.Content, 1, "target", false, game.GraphicsDevice);
                // The soldier's hit volume becomes one sphere of radius 20, 100 above the house
                // origin.
                player.soldier.boundingSpheres = new[] { new BoundingSphere(house + new Vector3(0, 100, 0), 20) };
                DynamicResourcesManager manager = new DynamicResourcesManager(game.Content, game.GraphicsDevice, null);
                // The private bullet list is taken by reflection so bullets can be placed without
                // firing.
                List<Bullet> bullets = (List<Bullet>)typeof(DynamicResourcesManager)
                    .GetField("bullets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);

                // Shot from outside: the left wall stops it, and the bullet is gone.
                bullets.Add(BulletAt(house + new Vector3(0, 100, 600), Vector3.Forward));
                Assert.False(manager.BulletCollisionOnClient(null, player, hills));
                Assert.Empty(bullets);

                // Shot from inside: the soldier is nearer than the back wall.
                bullets.Add(BulletAt(house + new Vector3(0, 100, 200), Vector3.Forward));
                Assert.True(manager.BulletCollisionOnClient(null, player, hills));
                Assert.Empty(bullets);

                // A dead soldier is not hit.
                player.isDead = true;
                bullets.Add(BulletAt(house + new Vector3(0, 100, 200), Vector3.Forward));
                Assert.False(manager.BulletCollisionOnClient(null, player, hills));
            }
        }

        /// <summary>
        /// bulletPosition is set again after construction so the bullet starts exactly at the given
        /// point.
        /// </summary>
        private static Bullet BulletAt(Vector3 position, Vector3 direction)
        {
            Bullet bullet = new Bullet(position, direction, 200f);
            bullet.bulletPosition = position;
            return bullet;
        }

        /// <summary>
        /// A fixed, still source 100 along x gives the positional sounds an unchanging emitter.
        /// </summary>
        private class Emitter : IAudioEmitter
        {
            public Vector3 Position { get { return new Vector3(100, 0, 0); } }
            public Vector3 Forward { get { return Vector3.Forward; } }
            public Vector3 Up { get { return Vector3.Up; } }
            public Vector3 Velocity { get { return Vector3.Zero; } }
        }

        [Fact]
        public void AudioManagerDropsEndedSoundsAndKeepsLoopedOnes()
        {
            // SoundFlag is cleared through a static call before the game starts, so what it holds
            // is fresh for this test.
            SoundFlag.Clear();
            using (Game1 game = StartGame())
            {
                AudioManager audioManager = new AudioManager(game.Content, 1000.0f, 0.9f);
                Emitter emitter = new Emitter();

                // One sound is looped and one is not; a single Update leaves both active.
                audioManager.Play3DSound("summer", true, emitter);
                audioManager.Play3DSound("fire", false, emitter);
                audioManager.Update(new GameTime());
                Assert.Equal(2, audioManager.ActiveSoundCount);

                // Polls every 50 ms, for at most 10 seconds, until the one-shot sound has ended
                // and Update has dropped it. Only the looped sound should then remain.
                Stopwatch watch = Stopwatch.StartNew();
                while (audioManager.ActiveSoundCount > 1 && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(50);
                    audioManager.Update(new GameTime());
                }
                Assert.Equal(1, audioManager.ActiveSoundCount);

                // Disposing must drop the looped sound as well, leaving none.
                audioManager.Dispose(true);
                Assert.Equal(0, audioManager.ActiveSoundCount);
            }
        }
    }
}
