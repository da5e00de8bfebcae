using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace PelteLio
{
    public enum PacketType : byte
    {
        Barrels = 3,
        /// <summary>The host's match settings, sent in the lobby before the game starts.</summary>
        Settings = 4,
    }
}
