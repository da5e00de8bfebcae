using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class BloodParticles : ParticleSystem
    {
        public BloodParticles(ContentManager content, GraphicsDevice graphicsDevice) { }
        public void AddParticles(int count, Vector3 position) { throw new NotImplementedException(); }
        public void DrawBloodEffect(GameTime gameTime, Matrix view, Matrix projection) { throw new NotImplementedException(); }
    }
}
