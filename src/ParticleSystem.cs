using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public abstract class ParticleSystem
    {
        public void AddParticle(Vector3 position, Vector3 velocity) { throw new NotImplementedException(); }
    }
}
