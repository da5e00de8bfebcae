using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelteLio;
using SkinnedModelLibrary;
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
        public void SoldierAnimatesWithBothClipsAndNamedBones()
        {
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();

                SimpleSoldier soldier = new SimpleSoldier(game.Content, Vector3.Zero, Vector3.Forward, "Black");
                Vector3 position = new Vector3(100, -200, 300);
                GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.3));

                // Walking, then standing: both clips exist and play.
                soldier.UpdateSimpleSoldier(gameTime, position, Quaternion.Identity, 1);
                soldier.UpdateSimpleSoldier(gameTime, position, Quaternion.Identity, 2);
                Assert.Equal("Take 002", soldier.clipName);

                // Head sphere above the body sphere, the body at a man's chest height.
                Assert.True(soldier.boundingSpheres.Length >= 2);
                Vector3 body = soldier.boundingSpheres[1].Center - position;
                Assert.InRange(body.Y, 40, 70);
                Assert.InRange(Math.Abs(body.X) + Math.Abs(body.Z), 0, 10);
                Assert.True(soldier.boundingSpheres[0].Center.Y > soldier.boundingSpheres[1].Center.Y);

                // Skinned and weapon effects are of the types the draw code casts to.
                soldier.DrawSimpleSoldier(Matrix.CreateLookAt(new Vector3(0, 0, 500), position, Vector3.Up),
                    Matrix.CreatePerspectiveFieldOfView(1, 1, 1, 10000));
            }
        }
    }
}
