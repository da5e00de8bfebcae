using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class Sky
    {
        public void Draw(Matrix view, Matrix projection) { throw new NotImplementedException(); }
    }
}
