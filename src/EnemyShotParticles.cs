using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class EnemyShotParticles : ParticleSystem
    {
        public EnemyShotParticles(ContentManager content, GraphicsDevice graphicsDevice) { }
        public void AddParticles(int count, Vector3 position, Vector3 direction) { throw new NotImplementedException(); }
        public void UpdateEnemyShotEffect(GameTime gameTime) { throw new NotImplementedException(); }
        public void DrawEnemyShotEffect(GameTime gameTime, Matrix view, Matrix projection) { throw new NotImplementedException(); }
    }
}
