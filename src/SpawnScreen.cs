using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class SpawnScreen : GameScreen
    {
        public string killedByName;
        public SpawnScreen(NetworkSession networkSession, Camera camera) { }
        public void Update(GameTime gameTime) { }
        public void GetBackToAssaultGame() { }
        public void GetBackToDeathMatch() { }
    }
}
