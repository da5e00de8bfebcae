/*
 * Event arguments that carry a PlayerIndex, which is set at construction and exposed read-only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System;

namespace PelteLio
{
    internal class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndex PlayerIndex
        {
            get
            {
                return playerIndex;
            }
        }

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
    }
}
