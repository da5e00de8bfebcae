using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        public MessageDisplayComponent(Game game) : base(game) { }
        public void ShowMessage(string message, params object[] parameters) { }
    }
}
