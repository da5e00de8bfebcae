// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (not in MonoGame): plain local
// sign-in only. No Live, no marketplace, no purchase or trial is granted here.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A player known by a gamertag.</summary>
    public class Gamer
    {
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }
    }

    /// <summary>A profile signed in on this machine, one per player index.</summary>
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }

        public SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player " + ((int)playerIndex + 1);
        }
    }
}
