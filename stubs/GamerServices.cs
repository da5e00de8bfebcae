// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (not in MonoGame): plain local
// sign-in only. No Live, no marketplace, no purchase or trial is granted here.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A player known by a gamertag.</summary>
    public class Gamer
    {
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        /// <summary>The profiles signed in on this machine: one for each player index.</summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>A profile signed in on this machine, one per player index.</summary>
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>Player one's gamertag is the PELTELIO_GAMERTAG setting when it is set, so that two
        /// copies of the program on one machine tell their players apart; every other is "Player N".</summary>
        public SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            string gamertag = Environment.GetEnvironmentVariable("PELTELIO_GAMERTAG");
            if (playerIndex == PlayerIndex.One && !string.IsNullOrWhiteSpace(gamertag))
                Gamertag = gamertag.Trim();
            else
                Gamertag = "Player " + ((int)playerIndex + 1);
        }
    }

    /// <summary>The signed-in profiles, in player index order.</summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new SignedInGamer[] { new SignedInGamer(PlayerIndex.One), new SignedInGamer(PlayerIndex.Two),
                                         new SignedInGamer(PlayerIndex.Three), new SignedInGamer(PlayerIndex.Four) })
        {
        }
    }
}
