using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    class SplitScreenLobby : GameScreen
    {
        public SplitScreenLobby(NetworkSession networkSession) { }
    }
}
