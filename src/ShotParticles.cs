using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class ShotParticles : ParticleSystem
    {
        public ShotParticles(ContentManager content, GraphicsDevice graphicsDevice) { }
        public void AddParticles(int count, Vector3 position, Vector3 velocity) { throw new NotImplementedException(); }
        public void DrawShotEffect(GameTime gameTime, Matrix view, Matrix projection) { throw new NotImplementedException(); }
    }
}
