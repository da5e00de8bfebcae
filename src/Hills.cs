using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio
{
    // SKELETON: to be written like Valley and Fortrest.
    public class Hills : IMap
    {
        public Hills(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, Vector3.Zero)
        {
            throw new NotImplementedException();
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime, Matrix view, Matrix projection, Matrix viewProj, Vector3 cameraPosition)
        {
        }
    }
}
